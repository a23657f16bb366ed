/*
 * Builds and prints a game ticket for up to twelve numbered cards, plus a separate report summary
 * and a test image print. Bet totals arrive through SetBetValuesFromDraws into twelve fields.
 * UpdateTicketItems copies them into the ticketItems grid. GenerateAndPrintBarcode then turns
 * barcodeText into a CODE_128 PNG on disk, and PrintDirectly lays out the header, the non-zero
 * cards with icons, and that barcode image on one printed page. Terminal and ticketId are filled
 * just before printing, and the bet fields are zeroed inside the page handler once the page is
 * drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Graphics = System.Drawing.Graphics;
using Image = System.Drawing.Image;

namespace FenroNo
{
    /// <summary>
    /// Its public inspector fields hold both the print layout values and the ticket content, and
    /// the page handler reads them at the moment Print runs.
    /// </summary>
    public class BarcodeGenerator_Sorat : MonoBehaviour
    {
        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        /// <summary>
        /// Size in page units of the rectangle the barcode PNG is stretched into, independent of
        /// the 512x128 pixels it is generated at.
        /// </summary>
        [Header("Barcode Print Settings")]
        public int targetWidth = 280;   
        public int targetHeight = 60;   
        /// <summary>
        /// X position of the barcode image; its y comes from the flowing layout above it.
        /// </summary>
        public int leftOffset = 50;     
        public int topOffset = 30;

        [Header("Text Print Settings")]
        public int textLeftOffset = 50;
        public int textTopOffset = 30;
        public int textFontSize = 14;
        /// <summary>
        /// Vertical step between header lines; the column header uses twice this, and card rows
        /// step by the icon size plus one instead.
        /// </summary>
        public float textLineSpacing = 20f;

        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "demo01";
        public string gameId = "8S8FZ5CDJEOH";
        /// <summary>
        /// Filled in Start with today's date as dd/MM/yyyy and not refreshed afterwards, so a
        /// long-running session keeps the start date.
        /// </summary>
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        /// <summary>
        /// Overwritten with barcodeText on both print paths, so the printed ID matches the barcode.
        /// </summary>
        public string ticketId = "0529837594";

        [Header("UI")]
        public Button printButton;

        /// <summary>
        /// Total bet on cards 1 to 12, matched by the number in the field name; they feed
        /// ticketItems and are reset to 0 after each printed page or when printing is off.
        /// </summary>
        [Header("Ticket Bet Values")]
        public int m_BetValue1;
        public int m_BetValue2;
        public int m_BetValue3;
        public int m_BetValue4;
        public int m_BetValue5;
        public int m_BetValue6;
        public int m_BetValue7;
        public int m_BetValue8;
        public int m_BetValue9;
        public int m_BetValue10;
        public int m_BetValue11;
        public int m_BetValue12;

        public Button printImageButton;
        /// <summary>
        /// Position of the readable digits drawn under the barcode, needed because the barcode is
        /// generated with PureBarcode and carries no text of its own.
        /// </summary>
        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;   
        public int barcodeTextTopSpacing = 5;

        /// <summary>
        /// Six rows of two (card number, amount) pairs: columns 0 and 2 hold numbers, 1 and 3
        /// amounts as strings, so card 7 sits at [3,0] with its amount at [3,1].
        /// </summary>
        public string[,] ticketItems = new string[6, 4];

        /// <summary>
        /// Wires both buttons, fills ticketItems from the current bet fields so the grid holds
        /// strings before any print, and stamps the date.
        /// </summary>
        void Start()
        {
            if (printButton != null)
            {
                // Reads the username at click time, so a login after Start is still picked up.
                printButton.onClick.AddListener(() =>
                {
                    terminal = PlayerPrefs.GetString("username");
                    ticketId = barcodeText;
                    GenerateAndPrintBarcode(barcodeText);
                });
            }
            else
            {
                Debug.LogWarning("Print Button not assigned.");
            }

            UpdateTicketItems();

            if (printImageButton != null)
            {
                printImageButton.onClick.AddListener(() =>
                {
                    TestImagePrint();
                });
            }

            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// With printing switched off the bets are still cleared, as a printed page would do, and
        /// nothing is printed.
        /// </summary>
        public void PrintTicket()
        {
            if (UIManager.Instance.isPrintON == false) { ResetCardPoints(); return; }
            terminal = PlayerPrefs.GetString("username");
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }
        /// <summary>
        /// Rebuilds all twelve bet values from a fresh list. Every card is zeroed first, so cards
        /// missing from the list stay 0 and are left off the ticket; if the same drawno appears
        /// twice the last one wins.
        /// </summary>
        public void SetBetValuesFromDraws(System.Collections.Generic.List<ApiHandler.SimpleDraw> draws)
        {
            ResetCardPoints();

            foreach (var draw in draws)
            {
                string drawNo = draw.drawno;
                // If drawtotal carries a fraction, the cast drops it, so 12.7 is stored as 12.
                int drawTotal = (int)draw.drawtotal;

                switch (drawNo)
                {
                    case "1":
                        m_BetValue1 = drawTotal;
                        break;
                    case "2":
                        m_BetValue2 = drawTotal;
                        break;
                    case "3":
                        m_BetValue3 = drawTotal;
                        break;
                    case "4":
                        m_BetValue4 = drawTotal;
                        break;
                    case "5":
                        m_BetValue5 = drawTotal;
                        break;
                    case "6":
                        m_BetValue6 = drawTotal;
                        break;
                    case "7":
                        m_BetValue7 = drawTotal;
                        break;
                    case "8":
                        m_BetValue8 = drawTotal;
                        break;
                    case "9":
                        m_BetValue9 = drawTotal;
                        break;
                    case "10":
                        m_BetValue10 = drawTotal;
                        break;
                    case "11":
                        m_BetValue11 = drawTotal;
                        break;
                    case "12":
                        m_BetValue12 = drawTotal;
                        break;
                    // Any drawno outside "1" to "12", including a padded form like "01", is only
                    // logged and ignored.
                    default:
                        Debug.LogWarning("Unhandled drawno: " + drawNo);
                        break;
                }
            }

            UpdateTicketItems();
        }

        /// <summary>
        /// Must run after any change to the bet fields, because PrintDirectly reads only
        /// ticketItems and never the fields themselves.
        /// </summary>
        public void UpdateTicketItems()
        {
            ticketItems[0, 0] = "1";
            ticketItems[0, 1] = m_BetValue1.ToString();
            ticketItems[0, 2] = "2";
            ticketItems[0, 3] = m_BetValue2.ToString();

            ticketItems[1, 0] = "3";
            ticketItems[1, 1] = m_BetValue3.ToString();
            ticketItems[1, 2] = "4";
            ticketItems[1, 3] = m_BetValue4.ToString();

            ticketItems[2, 0] = "5";
            ticketItems[2, 1] = m_BetValue5.ToString();
            ticketItems[2, 2] = "6";
            ticketItems[2, 3] = m_BetValue6.ToString();

            ticketItems[3, 0] = "7";
            ticketItems[3, 1] = m_BetValue7.ToString();
            ticketItems[3, 2] = "8";
            ticketItems[3, 3] = m_BetValue8.ToString();

            ticketItems[4, 0] = "9";
            ticketItems[4, 1] = m_BetValue9.ToString();
            ticketItems[4, 2] = "10";
            ticketItems[4, 3] = m_BetValue10.ToString();

            ticketItems[5, 0] = "11";
            ticketItems[5, 1] = m_BetValue11.ToString();
            ticketItems[5, 2] = "12";
            ticketItems[5, 3] = m_BetValue12.ToString();
        }

        /// <summary>
        /// Order matters: the grid is refreshed, the barcode is written to disk, and only then
        /// printed, since the page handler reads the image back from filePath. The texture is
        /// destroyed once its PNG bytes are saved.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
        {
            UpdateTicketItems();
            int width = 512;
            int height = 128;
            Texture2D barcodeTexture = GenerateBarcode(text, width, height);

            // The barcode text is part of the file name, so printing the same ticket twice
            // overwrites the same file.
            string fileName = "Barcode_" + text + ".png";
            string filePath = SaveBarcodeToFiles(barcodeTexture, fileName);
            Destroy(barcodeTexture);

            PrintDirectly(filePath);
        }

        /// <summary>
        /// Renders text as CODE_128 through ZXing into a raw pixel buffer; PureBarcode leaves out
        /// the digits and Margin adds a 10-pixel quiet zone.
        /// </summary>
        private Texture2D GenerateBarcode(string text, int width, int height)
        {
            BarcodeWriterPixelData writer = new BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.CODE_128,
                Options = new EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = 10,
                    PureBarcode = true
                }
            };

            PixelData pixelData = writer.Write(text);
            // Texture size comes from pixelData rather than the requested size because the writer
            // may return a different width; the buffer holds 4 bytes per pixel, matching RGBA32.
            Texture2D texture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(pixelData.Pixels);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Writes into a fixed folder on drive C, creating it on first use; an I/O failure here
        /// throws out of GenerateAndPrintBarcode before any printing starts.
        /// </summary>
        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] bytes = texture.EncodeToPNG();
            string saveFolder = @"C:\TeltaTec_Barcodes";
            if (!Directory.Exists(saveFolder))
            {
                Directory.CreateDirectory(saveFolder);
            }

            string filePath = Path.Combine(saveFolder, fileName);
            File.WriteAllBytes(filePath, bytes);
            Debug.Log("Barcode saved to: " + filePath);

            return filePath;
        }

        /// <summary>
        /// Builds a one-page PrintDocument whose PrintPage handler draws everything, then prints to
        /// the default printer; Print raises PrintPage before returning, so a successful print has
        /// already reset the bets.
        /// </summary>
        private void PrintDirectly(string filePath)
        {
            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) =>
            {
                // x and y form a moving cursor: each header line advances y by textLineSpacing, so
                // with the defaults (start 30, step 20) the ticket ID lands at 170 and the card
                // rows start at 250.
                float x = textLeftOffset;
                float y = textTopOffset;
                float lineHeight = textLineSpacing;
                Graphics g = args.Graphics;
                Font font = new Font("Consolas", textFontSize);
                Font boldFont = new Font("Consolas", textFontSize, FontStyle.Bold);
                Font barcodeTextFont = new Font("Consolas", textFontSize, FontStyle.Regular);
                Brush brush = Brushes.Black;

                // Collects a plain-text copy of every printed line for the console log.
                StringBuilder previewBuilder = new StringBuilder();

                g.DrawString("Game Name: " + gameName, boldFont, brush, x, y);
                previewBuilder.AppendLine("Game Name: " + gameName);
                y += lineHeight;

                g.DrawString("Terminal: " + terminal, font, brush, x, y);
                previewBuilder.AppendLine("Terminal: " + terminal);
                y += lineHeight;
                g.DrawString("Game ID: " + gameId, font, brush, x, y);
                previewBuilder.AppendLine("Game ID: " + gameId);
                y += lineHeight;
                g.DrawString("Date: " + currentDate, font, brush, x, y);
                previewBuilder.AppendLine("Date: " + currentDate);
                y += lineHeight;
                g.DrawString("Ticket Time: " + ticketTime, font, brush, x, y);
                previewBuilder.AppendLine("Ticket Time: " + ticketTime);
                y += lineHeight;
                g.DrawString("Draw Time: " + drawTime, font, brush, x, y);
                previewBuilder.AppendLine("Draw Time: " + drawTime);
                y += lineHeight;
                g.DrawString("Total Point: " + totalPoint, font, brush, x, y);
                previewBuilder.AppendLine("Total Point: " + totalPoint);
                y += lineHeight;
                g.DrawString("Ticket ID: " + ticketId, font, brush, x, y);
                previewBuilder.AppendLine("Ticket ID: " + ticketId);
                y += lineHeight;
                g.DrawString("------------------------", font, brush, x, y);
                previewBuilder.AppendLine("------------------------");
                y += lineHeight;
                g.DrawString("No  Amount  No  Amount", boldFont, brush, x, y);
                previewBuilder.AppendLine("No  Amount  No  Amount");
                // The double step leaves a blank gap under the column header before the card
                // icons.
                y += lineHeight + lineHeight;

                // Only cards with a positive amount are kept, in card-number order, because each
                // row yields its left pair before its right pair; text that fails to parse is
                // skipped.
                var validCards = new System.Collections.Generic.List<(string number, string amount)>();

                for (int i = 0; i < ticketItems.GetLength(0); i++)
                {
                    if (int.TryParse(ticketItems[i, 1], out int a1) && a1 > 0)
                        validCards.Add((ticketItems[i, 0], ticketItems[i, 1]));

                    if (int.TryParse(ticketItems[i, 3], out int a2) && a2 > 0)
                        validCards.Add((ticketItems[i, 2], ticketItems[i, 3]));
                }

                // Cards print two per row: a 30-wide icon at x1 or x1 + 80, with its amount 40 to
                // the right of the icon and 8 lower.
                int cardWidth = 30;
                float x1 = x;
                float x2 = x + 80;
                float imgPadding = 40;

                // Steps through validCards in pairs; with three cards, row one holds the first two
                // and row two only the third, and y advances 31 per row, so two rows take 62.
                for (int i = 0; i < validCards.Count; i += 2)
                {
                    string num1 = validCards[i].number;
                    string amt1 = validCards[i].amount;
                    PrintCardIcon(g, num1, x1, y, cardWidth);
                    g.DrawString(amt1, font, brush, x1 + imgPadding, y + 8);

                    if (i + 1 < validCards.Count)
                    {
                        string num2 = validCards[i + 1].number;
                        string amt2 = validCards[i + 1].amount;
                        PrintCardIcon(g, num2, x2, y, cardWidth);
                        g.DrawString(amt2, font, brush, x2 + imgPadding, y + 8);
                        previewBuilder.AppendLine($"{num1}: {amt1}  {num2}: {amt2}");
                    }
                    else
                    {
                        previewBuilder.AppendLine($"{num1}: {amt1}");
                    }

                    y += cardWidth + 1;
                }

                g.DrawString("------------------------", font, brush, x, y);
                previewBuilder.AppendLine("------------------------");
                y += lineHeight;

                // Loads the barcode PNG saved earlier and stretches it into targetWidth by
                // targetHeight at leftOffset; the using releases the file once it is drawn.
                using (Image barcodeImage = Image.FromFile(filePath))
                {
                    Rectangle barcodeRect = new Rectangle(leftOffset, (int)y, targetWidth, targetHeight);
                    g.DrawImage(barcodeImage, barcodeRect);
                }

                // With two card rows and the defaults, the barcode sits at y 332 and its digits at
                // 332 + 60 + 5 = 397.
                y += targetHeight + barcodeTextTopSpacing;
                g.DrawString(barcodeText ?? "", barcodeTextFont, brush, barcodeTextLeftOffset, y);
                previewBuilder.AppendLine(barcodeText);
                Debug.LogError("Printed Ticket Preview:\n" + previewBuilder.ToString());

                // Bet fields are zeroed only after the page is drawn; ticketItems keeps the old
                // strings until UpdateTicketItems runs again, which GenerateAndPrintBarcode does
                // before the next print.
                ResetCardPoints();
            };

            // A missing printer or failed job is logged rather than thrown; if that happens before
            // the page handler runs, the bets are left as they were.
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
        /// Draws the icon for one card number, loaded from Resources under
        /// SoratTicketIcon/&lt;number&gt;, by round-tripping it through a temporary PNG, because
        /// System.Drawing cannot draw a Unity texture directly. A missing or unusable texture falls
        /// back to printing the number as text at the icon's position.
        /// </summary>
        private void PrintCardIcon(Graphics g, string cardName, float x, float y, int size)
        {
            try
            {
                string resourcePath = "SoratTicketIcon/" + cardName;
                Texture2D cardTexture = Resources.Load<Texture2D>(resourcePath);

                if (cardTexture == null)
                {
                    Debug.LogWarning("⚠️ Could not load card image: " + resourcePath);
                    g.DrawString(cardName, new Font("Consolas", 10, FontStyle.Bold), Brushes.Black, x, y);
                    return;
                }

                // EncodeToPNG needs a readable texture; if the import settings do not allow it,
                // the exception lands in the catch below.
                byte[] pngBytes = cardTexture.EncodeToPNG();
                string tempPath = Path.Combine(Application.persistentDataPath, "TempCard_" + cardName + ".png");
                File.WriteAllBytes(tempPath, pngBytes);

                using (Image cardImage = Image.FromFile(tempPath))
                {
                    Rectangle cardRect = new Rectangle((int)x, (int)y, size, size);
                    g.DrawImage(cardImage, cardRect);
                }

                // Deleted only after the using block has disposed the Image, since Image.FromFile
                // keeps the file locked while the image is alive.
                if (File.Exists(tempPath))
                    File.Delete(tempPath);
            }
            catch (Exception ex)
            {
                Debug.LogError($"❌ Failed to print card icon {cardName}: {ex.Message}");
                g.DrawString(cardName, new Font("Consolas", 10), Brushes.Black, x, y);
            }
        }

        /// <summary>
        /// Zeroes the twelve bet fields but does not rebuild ticketItems; callers that need the
        /// grid current call UpdateTicketItems afterwards, as SetBetValuesFromDraws does.
        /// </summary>
        public void ResetCardPoints()
        {
            m_BetValue1 = 0;
            m_BetValue2 = 0;
            m_BetValue3 = 0;
            m_BetValue4 = 0;
            m_BetValue5 = 0;
            m_BetValue6 = 0;
            m_BetValue7 = 0;
            m_BetValue8 = 0;
            m_BetValue9 = 0;
            m_BetValue10 = 0;
            m_BetValue11 = 0;
            m_BetValue12 = 0;

            Debug.Log("Card points reset to zero.");
        }

        /// <summary>
        /// Public entry for printing a report: the summary is logged first, then printed on its own
        /// page.
        /// </summary>
        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            ShowReportPreview(summaryData);

            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            // Fixed layout independent of the ticket settings: 12-point Consolas from (50, 50),
            // each title followed by a blank line, then one line per summary value every 20 units,
            // so the last value sits at y 270.
            printDoc.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;
                Font font = new Font("Consolas", 12, FontStyle.Regular);
                Font boldFont = new Font("Consolas", 12, FontStyle.Bold);
                Brush brush = Brushes.Black;

                float x = 50;
                float y = 50;
                float lineHeight = 20;

                g.DrawString("For Amusement Only", boldFont, brush, x + 50, y);
                y += lineHeight * 2;

                g.DrawString("Sample Arcade", boldFont, brush, x + 80, y);
                y += lineHeight * 2;

                g.DrawString("Retailer Name : " + summaryData.retailerName, font, brush, x, y);
                y += lineHeight;

                g.DrawString("From Date : " + summaryData.fromDate, font, brush, x, y);
                y += lineHeight;

                g.DrawString("To Date : " + summaryData.toDate, font, brush, x, y);
                y += lineHeight;

                g.DrawString("Sale Point : " + summaryData.salePoint, font, brush, x, y);
                y += lineHeight;

                g.DrawString("Win Point : " + summaryData.winPoint, font, brush, x, y);
                y += lineHeight;

                g.DrawString("Claim Point : " + summaryData.claimPoint, font, brush, x, y);
                y += lineHeight;

                g.DrawString("Commi Point : " + summaryData.commiPoint, font, brush, x, y);
                y += lineHeight;

                g.DrawString("NTP Point : " + summaryData.ntpPoint, font, brush, x, y);
                y += lineHeight;
            };

            try
            {
                printDoc.Print();
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception ex)
            {
                Debug.LogError("Report printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Console copy of the same report text, including the indentation spaces embedded after
        /// each line break.
        /// </summary>
        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            Debug.Log(
            "\r\n            " +
            "For Amusement Only\r\n\r\n            " +
            "Sample Arcade\r\n\r\n            " +
            "Retailer Name : " + summaryData.retailerName + "\r\n            " +
            "From Date : " + summaryData.fromDate + "\r\n            " +
            "To Date : " + summaryData.toDate + "\r\n            " +
            "Sale Point : " + summaryData.salePoint + "\r\n            " +
            "Win Point : " + summaryData.winPoint + "\r\n            " +
            "Claim Point : " + summaryData.claimPoint + "\r\n            " +
            "Commi Point : " + summaryData.commiPoint + "\r\n            " +
            "NTP Point : " + summaryData.ntpPoint + "\r\n            ");
        }
        /// <summary>
        /// Prints one card icon on its own page at the top-left corner, fitted into 30 by 30,
        /// through a temporary PNG as PrintCardIcon does.
        /// </summary>
        private void TestImagePrint()
        {
            string imageName = "SoratTicketIcon/1";
            Texture2D imageTexture = Resources.Load<Texture2D>(imageName);

            if (imageTexture == null)
            {
                Debug.LogError("❌ Could not load texture from Resources: " + imageName);
                return;
            }

            byte[] pngBytes = imageTexture.EncodeToPNG();
            string tempPath = Path.Combine(Application.persistentDataPath, "TempPrint.png");
            File.WriteAllBytes(tempPath, pngBytes);

            PrintImageFromPath(tempPath, 0, 0, 30, 30);
        }



        /// <summary>
        /// Prints one image file, scaled uniformly to fit inside maxWidth by maxHeight without
        /// distortion; small images are scaled up as well as down. The image stays open for the
        /// whole Print call because the page handler draws from it.
        /// </summary>
        public void PrintImageFromPath(string imagePath, int offsetX = 50, int offsetY = 50, int maxWidth = 300, int maxHeight = 300)
        {
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
            {
                Debug.LogError("❌ Image file not found: " + imagePath);
                return;
            }

            try
            {
                using (Image img = Image.FromFile(imagePath))
                {
                    // The smaller ratio wins so both sides fit: a 512x128 image in a 30x30 box
                    // gets min(0.0586, 0.234) = 0.0586 and is drawn 30x7.
                    float scaleFactor = Mathf.Min(maxWidth / (float)img.Width, maxHeight / (float)img.Height);
                    int drawWidth = (int)(img.Width * scaleFactor);
                    int drawHeight = (int)(img.Height * scaleFactor);

                    Debug.Log($@"
                    🖼️  Print Image Preview
                    ------------------------------
                    File: {Path.GetFileName(imagePath)}
                    Full Path: {imagePath}
                    Original Size: {img.Width} x {img.Height}
                    Scaled To: {drawWidth} x {drawHeight}
                    Print Offset: ({offsetX}, {offsetY})
                    ------------------------------
                    ");

                    PrintDocument printDoc = new PrintDocument();
                    printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

                    printDoc.PrintPage += (sender, args) =>
                    {
                        Graphics g = args.Graphics;
                        Rectangle drawRect = new Rectangle(offsetX, offsetY, drawWidth, drawHeight);
                        g.DrawImage(img, drawRect);
                    };

                    printDoc.Print();

                    Debug.Log("✅ Successfully printed image: " + Path.GetFileName(imagePath));
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Image printing failed: " + ex.Message);
            }
        }
    }
}
