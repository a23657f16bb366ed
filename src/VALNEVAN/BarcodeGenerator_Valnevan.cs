/*
 * Turns the bets collected for a round into a printed ticket, and also prints report summaries.
 * Callers fill the draw-to-amount table through AddBetValue or SetBetValuesFromDraws. PrintTicket,
 * or the print button, then snapshots that table as sorted items and clears it. It renders the
 * barcode text as a Code 128 image, writes the image to a PNG on disk, and hands the file path and
 * the items to a System.Drawing print job. That job lays out the header lines, a two-column item
 * grid, the scaled barcode and its text, and the same layout is written to the Unity log as a
 * preview. PrintReportSummary follows the same preview-then-print path with fixed positions and
 * fonts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace VALNEVAN
{
    /// <summary>
    /// Inspector fields set the barcode value, the page layout and the ticket header strings;
    /// terminal and ticketId are overwritten in PrintTicket and currentDate in Start, the rest
    /// print as set.
    /// </summary>
    public class BarcodeGenerator_Valnevan : MonoBehaviour
    {
        [Header("UI")] public Button printButton;

        [Header("Barcode Data")] public string barcodeText = "1234567890";

        /// <summary>
        /// Size of the rectangle the saved barcode image is stretched into on the page, with
        /// leftOffset as its x; its y is the running line position below the item grid.
        /// </summary>
        [Header("Barcode Print Settings")] public int targetWidth = 280;
        public int targetHeight = 60;
        public int leftOffset = 50;
        public int topOffset = 30;

        [Header("Text Print Settings")] public int textLeftOffset = 50;
        public int textTopOffset = 30;
        public int textFontSize = 14;
        /// <summary>
        /// Vertical step added after every printed text line; the header block and the item grid
        /// also get a fixed extra 10 before each of the two separators.
        /// </summary>
        public float textLineSpacing = 20f;

        [Header("Ticket Info")] public string gameName = "Valnevan";
        public string terminal = "user01";
        public string gameId = "8S8FZ5CDJEOH";
        public string currentDate = "";

        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        [Header("Barcode Text Offset")] public int barcodeTextLeftOffset = 50;
        public int barcodeTextTopSpacing = 5;
        /// <summary>
        /// Per-draw totals keyed by draw number string; repeated additions for one key are summed,
        /// and the table is emptied each time a ticket is generated.
        /// </summary>
        readonly Dictionary<string, float> betValues = new Dictionary<string, float>();

        void Start()
        {
            if (printButton != null)
            {
                // The button routes to PrintTicket, which prints whatever barcodeText and the bet
                // table hold at click time.
                printButton.onClick.AddListener(() => { PrintTicket(); });
            }
            else
            {
                Debug.LogWarning("Print Button not assigned.");
            }

            // Captured once when the component starts, day first, and not refreshed later, so
            // every ticket printed in the session carries this date.
            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void PrintTicket()
        {
            // PlayerPrefs.GetString returns an empty string when no username was saved, so the
            // Terminal line then prints blank.
            terminal = PlayerPrefs.GetString("username");
            // The Ticket ID is forced to match the barcode, so the printed ID and the scanned code
            // agree.
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }

        public void ClearBetValues()
        {
            betValues.Clear();
        }

        /// <summary>
        /// Null or empty draw numbers and non-positive amounts are ignored; for a new key
        /// TryGetValue leaves currentAmount at 0, so adding 10 then 5 for draw 7 stores 15.
        /// </summary>
        public void AddBetValue(string drawNo, float amount)
        {
            if (string.IsNullOrEmpty(drawNo) || amount <= 0)
            {
                return;
            }

            float currentAmount;
            betValues.TryGetValue(drawNo, out currentAmount);
            betValues[drawNo] = currentAmount + amount;
        }

        /// <summary>
        /// Replaces the table rather than merging into it; draws that share a drawno are summed
        /// through AddBetValue.
        /// </summary>
        public void SetBetValuesFromDraws(List<ApiHandler.SimpleDraw> draws)
        {
            ClearBetValues();

            foreach (ApiHandler.SimpleDraw draw in draws)
            {
                AddBetValue(draw.drawno, draw.drawtotal);
            }
        }

        /// <summary>
        /// Returns one item per draw number in sort order, with the amount formatted by 0.## under
        /// the invariant culture: 10 prints 10, 12.5 prints 12.5, 2.333 prints 2.33, always with a
        /// dot separator.
        /// </summary>
        List<(string itemToPrint, string point)> GetTicketItems()
        {
            List<string> sortedDrawNos = new List<string>(betValues.Keys);
            sortedDrawNos.Sort((a, b) => GetSortOrder(a).CompareTo(GetSortOrder(b)));

            List<(string itemToPrint, string point)> ticketItems = new List<(string itemToPrint, string point)>();

            foreach (string drawNo in sortedDrawNos)
            {
                ticketItems.Add((drawNo, betValues[drawNo].ToString("0.##", CultureInfo.InvariantCulture)));
            }

            return ticketItems;
        }

        /// <summary>
        /// Numeric draw numbers sort by value, and 00 gets 37 so it follows 0 through 36; anything
        /// non-numeric gets int.MaxValue and goes last. Keys 00, 12, 0, 5 sort as 0, 5, 12, 00.
        /// List.Sort is not stable, so keys with equal order, such as two non-numeric ones, come
        /// out in no fixed order.
        /// </summary>
        static int GetSortOrder(string drawNo)
        {
            if (drawNo == "00")
            {
                return 37;
            }

            int number;
            return int.TryParse(drawNo, out number) ? number : int.MaxValue;
        }

        public void GenerateAndPrintBarcode(string text)
        {
            // Items are captured before the table is cleared, so the print job below uses this
            // snapshot and later bets start a fresh ticket.
            List<(string itemToPrint, string point)> validItems = GetTicketItems();
            ClearBetValues();

            // Pixel size requested from the encoder; the page rectangle later rescales the image
            // to targetWidth by targetHeight.
            int width = 512;
            int height = 128;

            Texture2D barcodeTexture = GenerateBarcode(text, width, height);
            // The same barcode text gives the same file name, so File.WriteAllBytes overwrites the
            // earlier image.
            string fileName = "Barcode_" + text + ".png";
            string filePath = SaveBarcodeToFiles(barcodeTexture, fileName);
            // The texture is only needed to produce the PNG, and the print job reads the file
            // back, so the texture can be released at once.
            Destroy(barcodeTexture);

            PrintDirectly(filePath, validItems);
        }

        /// <summary>
        /// PureBarcode leaves out the human-readable text under the bars, since the ticket draws
        /// that text separately; Margin adds a quiet zone of 10 around the bars.
        /// </summary>
        Texture2D GenerateBarcode(string text, int width, int height)
        {
            BarcodeWriterPixelData writer = new BarcodeWriterPixelData();
            writer.Format = BarcodeFormat.CODE_128;
            writer.Options = new EncodingOptions
            {
                Width = width,
                Height = height,
                Margin = 10,
                PureBarcode = true
            };

            PixelData pixels = writer.Write(text);

            // The writer's pixel buffer holds four bytes per pixel, matching the 32-bit layout
            // loaded here; Apply commits the loaded bytes to the texture before it is encoded.
            Texture2D texture = new Texture2D(pixels.Width, pixels.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(pixels.Pixels);
            texture.Apply();

            return texture;
        }

        string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] pngData = texture.EncodeToPNG();

            // Fixed absolute folder, created on first use; the check only skips the call, since
            // CreateDirectory also succeeds on an existing folder.
            string folderPath = @"C:\TeltaTec_Barcodes";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            string fullPath = Path.Combine(folderPath, fileName);
            File.WriteAllBytes(fullPath, pngData);
            Debug.Log("Barcode saved to: " + fullPath);

            return fullPath;
        }

        void PrintDirectly(string filePath, List<(string itemToPrint, string point)> validItems)
        {
            // The preview is logged before the print job is built, so it appears even when Print
            // throws.
            ShowTicketPreview(validItems);

            PrintDocument printDoc = new PrintDocument();
            // Margins are in hundredths of an inch; the drawing below positions everything from
            // the inspector offsets.
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            // Store validItems for use inside PrintPage
            printDoc.PrintPage += (sender, args) =>
            {
                // Runs while Print executes; HasMorePages is never set, so the ticket is a single
                // page.
                System.Drawing.Graphics g = args.Graphics;
                System.Drawing.Font font = new System.Drawing.Font("Consolas", textFontSize);
                System.Drawing.Font fontBold = new System.Drawing.Font("Consolas", textFontSize, System.Drawing.FontStyle.Bold);
                System.Drawing.Font fontSmall = new System.Drawing.Font("Consolas", textFontSize, System.Drawing.FontStyle.Regular);
                System.Drawing.Brush brush = System.Drawing.Brushes.Black;

                float x = textLeftOffset;
                float y = textTopOffset;
                float lineSpacing = textLineSpacing;

                g.DrawString("Game Name: " + gameName, fontBold, brush, x, y);
                y += lineSpacing;
                g.DrawString("Terminal: " + terminal, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Game ID: " + gameId, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Date: " + currentDate, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Ticket Time: " + ticketTime, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Draw Time: " + drawTime, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Total Point: " + totalPoint, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Ticket ID: " + ticketId, font, brush, x, y);
                y += lineSpacing;

                // The extra 10 units set the separator apart from the header block.
                y += 10;
                g.DrawString("------------------------", font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Item  Point  Item  Point", fontBold, brush, x, y);
                y += lineSpacing;

                // Rows come from the same formatter as the logged preview, so both show identical
                // pairs.
                foreach (string row in GetTicketRows(validItems))
                {
                    g.DrawString(row, font, brush, x, y);
                    y += lineSpacing;
                }

                y += 10;
                g.DrawString("------------------------", font, brush, x, y);
                y += lineSpacing;

                // The PNG is read back from disk while the page is drawn and disposed by the using
                // block, so the file must still exist when Print runs.
                using (System.Drawing.Image img = System.Drawing.Image.FromFile(filePath))
                {
                    System.Drawing.Rectangle dest = new System.Drawing.Rectangle(leftOffset, (int) y, targetWidth, targetHeight);
                    g.DrawImage(img, dest);
                }

                // The barcode text sits below the scaled image: its y is the image top plus
                // targetHeight plus barcodeTextTopSpacing, e.g. 260 + 60 + 5 = 325.
                y += targetHeight + barcodeTextTopSpacing;

                // The field barcodeText is printed, not the method's text argument; PrintTicket
                // passes barcodeText, so on that path they match.
                g.DrawString(barcodeText ?? "", fontSmall, brush, barcodeTextLeftOffset, y);
            };

            try
            {
                // Print sends the job to the default printer; any exception, such as no printer
                // being installed, is logged and not rethrown, and the PNG stays on disk.
                printDoc.Print();
            }
            catch (Exception ex)
            {
                Debug.LogError("Printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Packs the items two per row, each column left-aligned in five characters with two spaces
        /// between; three items give two rows, the first holding items one and two and the second
        /// only item three. Values longer than five characters are not cut, so they push the later
        /// columns right.
        /// </summary>
        List<string> GetTicketRows(List<(string itemToPrint, string point)> validItems)
        {
            List<string> rows = new List<string>();

            for (int i = 0; i < validItems.Count; i += 2)
            {
                if (i + 1 < validItems.Count)
                {
                    // Both items exist - pair them
                    rows.Add(string.Format("{0,-5}  {1,-5}  {2,-5}  {3,-5}",
                        validItems[i].itemToPrint, validItems[i].point,
                        validItems[i + 1].itemToPrint, validItems[i + 1].point));
                }
                else
                {
                    // Odd one out - just left item
                    rows.Add(string.Format("{0,-5}  {1,-5}", validItems[i].itemToPrint, validItems[i].point));
                }
            }

            return rows;
        }

        /// <summary>
        /// Builds the same lines the print job draws, with a [BARCODE] marker in place of the
        /// image, and logs them as one message.
        /// </summary>
        void ShowTicketPreview(List<(string itemToPrint, string point)> validItems)
        {
            StringBuilder preview = new StringBuilder();
            preview.AppendLine("===== TICKET PREVIEW =====");
            preview.AppendLine("Game Name: " + gameName);
            preview.AppendLine("Terminal: " + terminal);
            preview.AppendLine("Game ID: " + gameId);
            preview.AppendLine("Date: " + currentDate);
            preview.AppendLine("Ticket Time: " + ticketTime);
            preview.AppendLine("Draw Time: " + drawTime);
            preview.AppendLine("Total Point: " + totalPoint);
            preview.AppendLine("Ticket ID: " + ticketId);
            preview.AppendLine();
            preview.AppendLine("------------------------");
            preview.AppendLine("Item  Point  Item  Point");

            foreach (string row in GetTicketRows(validItems))
            {
                preview.AppendLine(row);
            }

            preview.AppendLine();
            preview.AppendLine("------------------------");
            preview.AppendLine("[BARCODE]");
            preview.AppendLine(barcodeText);

            Debug.Log(preview);
        }

        /// <summary>
        /// Only forwards, so the preview and the print both happen within this call.
        /// </summary>
        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            ShowReportPreview(summaryData);

            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            // The layout here is fixed rather than set from the inspector: font size 12, origin
            // 50,50 and 20-unit lines, with the two title lines indented further and each followed
            // by a double gap.
            printDoc.PrintPage += (sender, args) =>
            {
                System.Drawing.Graphics g = args.Graphics;
                System.Drawing.Font font = new System.Drawing.Font("Consolas", 12);
                System.Drawing.Font fontBold = new System.Drawing.Font("Consolas", 12, System.Drawing.FontStyle.Bold);
                System.Drawing.Brush brush = System.Drawing.Brushes.Black;

                float x = 50;
                float y = 50;
                float lineSpacing = 20;

                g.DrawString("For Amusement Only", fontBold, brush, x + 50, y);
                y += lineSpacing * 2;

                g.DrawString("Dream Casino", fontBold, brush, x + 80, y);
                y += lineSpacing * 2;

                g.DrawString("Retailer Name : " + summaryData.retailerName, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("From Date : " + summaryData.fromDate, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("To Date : " + summaryData.toDate, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Sale Point : " + summaryData.salePoint, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Win Point : " + summaryData.winPoint, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Claim Point : " + summaryData.claimPoint, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("Commi Point : " + summaryData.commiPoint, font, brush, x, y);
                y += lineSpacing;
                g.DrawString("NTP Point : " + summaryData.ntpPoint, font, brush, x, y);
                y += lineSpacing;
            };

            try
            {
                // Logged as soon as Print returns without throwing.
                printDoc.Print();
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception ex)
            {
                Debug.LogError("Report printing failed: " + ex.Message);
            }
        }

        void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            // The verbatim interpolated string keeps its line breaks and leading indentation in
            // the log output.
            Debug.Log($@"
            For Amusement Only

            Dream Casino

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
