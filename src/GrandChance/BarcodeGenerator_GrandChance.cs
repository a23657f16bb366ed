/*
 * Builds and prints a paper ticket and a summary report from inside a Unity scene, using
 * System.Drawing printing. Bets come in through SetBetValuesFromDraws as ten per-digit totals, and
 * UpdateTicketItems copies them as strings into the ticketItems grid. PrintTicket has ZXing render
 * a CODE_128 barcode into a Texture2D, writes it as a PNG to a fixed folder, and passes that file
 * path to PrintDirectly. The page handler there reloads the PNG and draws it below the ticket
 * header and bet lines. Every printed value is read from the public fields at the moment the page
 * is drawn, so they must be set before PrintTicket runs. Report printing is separate and takes all
 * its values from the summary object passed in.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using Graphics = System.Drawing.Graphics;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;

namespace GrandChance
{
    public class BarcodeGenerator_GrandChance : MonoBehaviour
    {
        [Header("UI")]
        public Button printButton;

        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        [Header("Barcode Print Settings")]
        public int targetWidth = 280;                   // actual printed width (mm)
        public int targetHeight = 60;                   // actual printed height (mm)
        /// <summary>
        /// leftOffset positions only the barcode image; the text lines use textLeftOffset and the
        /// number under the barcode uses barcodeTextLeftOffset.
        /// </summary>
        public int leftOffset = 50;                     // left padding (mm)
        public int topOffset = 30;                      // top spacing before barcode (mm)

        [Header("Text Print Settings")]
        public int textLeftOffset = 50;                  // X offset for text
        public int textTopOffset = 30;                   // Y offset for text
        public int textFontSize = 14;                    // Font size for printed text
        /// <summary>
        /// Added to the vertical cursor after every printed text line, in the same page units as
        /// the offsets.
        /// </summary>
        public float textLineSpacing = 20f;

        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "demo4";
        public string gameId = "8S8FZ5CDJEOH";
        public string currentDate = "";

        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        [Header("Ticket Bet Values")]
        public int m_BetValue0;
        public int m_BetValue1;
        public int m_BetValue2;
        public int m_BetValue3;
        public int m_BetValue4;
        public int m_BetValue5;
        public int m_BetValue6;
        public int m_BetValue7;
        public int m_BetValue8;
        public int m_BetValue9;

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;   // Negative = move left
        public int barcodeTextTopSpacing = 5;      // Negative = move up

        /// <summary>
        /// Six rows by four columns: columns 0 and 2 hold digit labels, columns 1 and 3 the
        /// matching bet totals as strings. UpdateTicketItems fills rows 0 to 4 only, so row 5 stays
        /// null and the print loop skips it because TryParse fails on null.
        /// </summary>
        public string[,] ticketItems = new string[6, 4];

        void Start()
        {
            if (printButton != null)
            {
                // The lambda ignores the click details and prints with whatever the fields hold at
                // that moment.
                printButton.onClick.AddListener(() => PrintTicket());
            }
            else
            {
                Debug.LogWarning("Print Button not assigned.");
            }

            UpdateTicketItems();
            // The '/' in this custom format is replaced by the current culture's date separator,
            // so the printed date can use another separator.
            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void PrintTicket()
        {
            // PlayerPrefs.GetString returns an empty string when no "username" key is stored, so
            // the Terminal line then prints blank.
            terminal = PlayerPrefs.GetString("username");

            // Copying the barcode text into ticketId makes the printed Ticket ID line match the
            // encoded barcode.
            ticketId = barcodeText;

            GenerateAndPrintBarcode(barcodeText);
        }

        /// <summary>
        /// Zeroes all ten totals, then sets one total per draw whose drawno is "0" to "9"; any
        /// other drawno is only logged. If two draws share a drawno, the later one wins. It ends by
        /// rebuilding ticketItems so a following print shows these values.
        /// </summary>
        public void SetBetValuesFromDraws(System.Collections.Generic.List<Lucky12Fruit.ApiHandler.SimpleDraw> draws)
        {
            // Reset all values
            m_BetValue0 = 0;
            m_BetValue1 = 0;
            m_BetValue2 = 0;
            m_BetValue3 = 0;
            m_BetValue4 = 0;
            m_BetValue5 = 0;
            m_BetValue6 = 0;
            m_BetValue7 = 0;
            m_BetValue8 = 0;
            m_BetValue9 = 0;

            // Assign based on drawno
            foreach (var draw in draws)
            {
                string drawNo = draw.drawno;
                int drawTotal = (int)draw.drawtotal;

                switch (drawNo)
                {
                    case "0": m_BetValue0 = drawTotal; break;
                    case "1": m_BetValue1 = drawTotal; break;
                    case "2": m_BetValue2 = drawTotal; break;
                    case "3": m_BetValue3 = drawTotal; break;
                    case "4": m_BetValue4 = drawTotal; break;
                    case "5": m_BetValue5 = drawTotal; break;
                    case "6": m_BetValue6 = drawTotal; break;
                    case "7": m_BetValue7 = drawTotal; break;
                    case "8": m_BetValue8 = drawTotal; break;
                    case "9": m_BetValue9 = drawTotal; break;
                    default: Debug.LogWarning("Unhandled drawno: " + drawNo); break;
                }
            }

            // Update the ticket items array
            UpdateTicketItems();
        }

        /// <summary>
        /// Lays the digits out two per row in the order 1–2, 3–4, 5–6, 7–8, 9–0, so digit 0 lands
        /// in row 4, right column. For example, m_BetValue4 = 20 gives ticketItems[1,2] = "4" and
        /// ticketItems[1,3] = "20".
        /// </summary>
        public void UpdateTicketItems()
        {
            ticketItems[0, 0] = "1"; ticketItems[0, 1] = m_BetValue1.ToString();
            ticketItems[0, 2] = "2"; ticketItems[0, 3] = m_BetValue2.ToString();
            ticketItems[1, 0] = "3"; ticketItems[1, 1] = m_BetValue3.ToString();
            ticketItems[1, 2] = "4"; ticketItems[1, 3] = m_BetValue4.ToString();
            ticketItems[2, 0] = "5"; ticketItems[2, 1] = m_BetValue5.ToString();
            ticketItems[2, 2] = "6"; ticketItems[2, 3] = m_BetValue6.ToString();
            ticketItems[3, 0] = "7"; ticketItems[3, 1] = m_BetValue7.ToString();
            ticketItems[3, 2] = "8"; ticketItems[3, 3] = m_BetValue8.ToString();
            ticketItems[4, 0] = "9"; ticketItems[4, 1] = m_BetValue9.ToString();
            ticketItems[4, 2] = "0"; ticketItems[4, 3] = m_BetValue0.ToString();
        }

        /// <summary>
        /// Zeroes the ten bet fields but does not touch ticketItems, so the bet lines on this print
        /// still come from the last UpdateTicketItems call. The barcode is rendered at 512x128,
        /// saved, and its texture destroyed before printing, because the print handler reads the
        /// PNG from disk rather than the texture.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
        {
            // Clear previous bets
            m_BetValue0 = 0;
            m_BetValue1 = 0;
            m_BetValue2 = 0;
            m_BetValue3 = 0;
            m_BetValue4 = 0;
            m_BetValue5 = 0;
            m_BetValue6 = 0;
            m_BetValue7 = 0;
            m_BetValue8 = 0;
            m_BetValue9 = 0;

            int higherResWidth = 512;
            int higherResHeight = 128;

            Texture2D highResBarcode = GenerateBarcode(text, higherResWidth, higherResHeight);

            // The file name contains the text, so printing the same text again overwrites the
            // earlier PNG.
            string fileName = "Barcode_" + text + ".png";
            string savedFilePath = SaveBarcodeToFiles(highResBarcode, fileName);
            Destroy(highResBarcode);

            PrintDirectly(savedFilePath);
        }

        private Texture2D GenerateBarcode(string text, int width, int height)
        {
            // PureBarcode leaves out ZXing's human-readable digits, which the print handler draws
            // itself below the image; Margin adds blank space around the bars.
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = 10,
                    PureBarcode = true
                }
            };

            var pixelData = writer.Write(text);
            // ZXing's pixel data is four bytes per pixel, so it loads straight into an RGBA32
            // texture of the same size; Apply commits the loaded bytes before the texture is
            // encoded.
            Texture2D tex = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            tex.LoadRawTextureData(pixelData.Pixels);
            tex.Apply();

            return tex;
        }

        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] png = texture.EncodeToPNG();

            string savePath = @"C:\TeltaTec_Barcodes";
            // The folder is created on first use, and later calls find it already present.
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            string fullPath = Path.Combine(savePath, fileName);
            // WriteAllBytes replaces any existing file with the same name.
            File.WriteAllBytes(fullPath, png);

            Debug.Log("Barcode saved to: " + fullPath);

            return fullPath;
        }


        private void PrintDirectly(string filePath)
        {

            PrintDocument printDoc = new PrintDocument();
            // Margins are in hundredths of an inch, but the handler below draws at its own fixed
            // coordinates rather than inside MarginBounds.
            printDoc.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);

            // Runs when Print is called; HasMorePages is never set, so only one page is printed
            // and content past its bottom edge is lost.
            printDoc.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;

                // All three fonts share the textFontSize size. Consolas is fixed-width, which
                // keeps the padded bet columns lined up.
                Font normalFont = new Font("Consolas", textFontSize);
                Font boldFont = new Font("Consolas", textFontSize, System.Drawing.FontStyle.Bold);
                Font centerBarcodeFont = new Font("Consolas", textFontSize, System.Drawing.FontStyle.Regular);
                Brush brush = Brushes.Black;

                // x stays fixed for all text lines, while y is a cursor advanced after each line.
                float x = textLeftOffset;
                float y = textTopOffset;
                float lineSpacing = textLineSpacing;

                // Print ticket info
                g.DrawString($"Game Name: {gameName}", boldFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Terminal: {terminal}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Game ID: {gameId}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Date: {currentDate}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Ticket Time: {ticketTime}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Draw Time: {drawTime}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Total Point: {totalPoint}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Ticket ID: {ticketId}", normalFont, brush, x, y);
                y += lineSpacing;

                // The extra 10 units set the separator a little apart from the header block.
                y += 10;
                g.DrawString("------------------------", normalFont, brush, x, y);
                y += lineSpacing;


                g.DrawString("Item  Point  Item  Point", boldFont, brush, x, y);
                y += lineSpacing;

                // Build a flat list of items to print: (item, bet)
                var itemsToPrint = new System.Collections.Generic.List<(string item, string bet)>();

                // Flattening first keeps skipped bets from leaving gaps: only totals that parse as
                // integers above zero are kept, in grid order.
                for (int row = 0; row < ticketItems.GetLength(0); row++)
                {
                    // Left item
                    int leftBet;
                    if (int.TryParse(ticketItems[row, 1], out leftBet) && leftBet > 0)
                    {
                        itemsToPrint.Add((ticketItems[row, 0], ticketItems[row, 1]));
                    }

                    // Right item
                    int rightBet;
                    if (int.TryParse(ticketItems[row, 3], out rightBet) && rightBet > 0)
                    {
                        itemsToPrint.Add((ticketItems[row, 2], ticketItems[row, 3]));
                    }
                }

                // Now print 2 items per row
                for (int i = 0; i < itemsToPrint.Count; i += 2)
                {
                    string line;
                    // Pairs consecutive kept items on one line, each field left-aligned in five
                    // characters. With bets 1=10, 4=20, 7=5, the first line holds 1/10 and 4/20
                    // and the second holds 7/5 alone, because an odd count leaves the last item by
                    // itself.
                    if (i + 1 < itemsToPrint.Count)
                    {
                        // two items in the row
                        line = $"{itemsToPrint[i].item,-5}  {itemsToPrint[i].bet,-5}  {itemsToPrint[i + 1].item,-5}  {itemsToPrint[i + 1].bet,-5}";
                    }
                    else
                    {
                        // last single item
                        line = $"{itemsToPrint[i].item,-5}  {itemsToPrint[i].bet,-5}";
                    }

                    g.DrawString(line, normalFont, brush, x, y);
                    y += lineSpacing;
                }

                y += 10;
                g.DrawString("------------------------", normalFont, brush, x, y);
                y += lineSpacing;

                // Load the barcode image
                using (Image barcodeImage = Image.FromFile(filePath))
                {
                    // Calculate barcode print area
                    Rectangle destRect = new Rectangle(leftOffset, (int)y, targetWidth, targetHeight);
                    // The PNG is stretched into targetWidth by targetHeight at leftOffset,
                    // starting at the current y; disposing the Image afterwards releases the file.
                    g.DrawImage(barcodeImage, destRect);
                }

                // Move Y cursor down by barcode height + some spacing
                y += targetHeight + barcodeTextTopSpacing;

                // Print barcode number text below barcode
                g.DrawString(barcodeText ?? "", centerBarcodeFont, brush, barcodeTextLeftOffset, y);
            };

            // Any exception from Print is logged and not rethrown, so a failed print leaves the
            // game running.
            try
            {
                printDoc.Print();
            }
            catch (Exception ex)
            {
                Debug.LogError("Printing failed: " + ex.Message);
            }
        }


        /// <summary>
        /// Public entry point for report printing; all the work happens in PrintReportDirectly.
        /// </summary>
        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        /// <summary>
        /// Logs a text preview first, then prints one page with fixed 12-point fonts and fixed
        /// coordinates, ignoring the ticket's offset and font fields. Values come straight from
        /// summaryData and are formatted by their own ToString.
        /// </summary>
        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            // First show the preview
            ShowReportPreview(summaryData);

            // Then proceed with actual printing
            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;

                Font normalFont = new Font("Consolas", 12);
                Font boldFont = new Font("Consolas", 12, System.Drawing.FontStyle.Bold);
                Brush brush = Brushes.Black;

                float x = 50;
                float y = 50;
                float lineSpacing = 20;

                // Header
                g.DrawString("For Amusement Only", boldFont, brush, x + 50, y);
                y += lineSpacing * 2;
                g.DrawString($"Sample Club", boldFont, brush, x + 80, y);
                y += lineSpacing * 2;

                // Report details
                g.DrawString($"Retailer Name : {summaryData.retailerName}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"From Date : {summaryData.fromDate}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"To Date : {summaryData.toDate}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Sale Point : {summaryData.salePoint}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Win Point : {summaryData.winPoint}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Claim Point : {summaryData.claimPoint}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"Commi Point : {summaryData.commiPoint}", normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString($"NTP Point : {summaryData.ntpPoint}", normalFont, brush, x, y);
                y += lineSpacing;
            };

            try
            {
                printDoc.Print();
                // Reached only when Print returns without throwing.
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception ex)
            {
                Debug.LogError("Report printing failed: " + ex.Message);
            }
        }

        // Show the output without printing
        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            // A verbatim interpolated string keeps its line breaks and leading spaces, so the
            // logged preview carries the source indentation.
            Debug.Log($@"
            For Amusement Only

            Sample Club

            Retailer Name : {summaryData.retailerName}
            From Date : {summaryData.fromDate}
            To Date : {summaryData.toDate}
            Sale Point : {summaryData.salePoint}
            Win Point : {summaryData.winPoint}
            Claim Point : {summaryData.claimPoint}
            Commi Point : {summaryData.commiPoint}
            NTP Point : {summaryData.ntpPoint}
            ");
        }
    }
}
