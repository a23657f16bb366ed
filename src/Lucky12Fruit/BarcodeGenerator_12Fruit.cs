/*
 * Builds and prints a betting ticket and a report summary with System.Drawing printing from inside
 * a Unity component. Draw totals passed to SetBetValuesFromDraws land in twelve bet fields, and
 * UpdateTicketItems copies them into the ticketItems grid of slot-number and amount strings.
 * PrintTicket encodes barcodeText as a CODE_128 image with ZXing and saves it as a PNG. It then
 * prints one page whose handler reads the header fields, the grid and that PNG file. Report
 * printing is separate: it logs a text preview, then prints padded label/value lines. The bet
 * fields are zeroed before and after a ticket page is drawn, but ticketItems keeps its strings
 * until UpdateTicketItems runs again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using TMPro;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using Image = System.Drawing.Image;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Graphics = System.Drawing.Graphics;

namespace Lucky12Fruit
{
    public class BarcodeGenerator_12Fruit : MonoBehaviour
    {
        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        [Header("Barcode Print Settings")]
        public int targetWidth = 280;
        public int targetHeight = 60;
        public int leftOffset = 50;
        public int topOffset = 30;

        [Header("Text Print Settings")]
        public int textLeftOffset = 50;
        public int textTopOffset = 30;
        public int textFontSize = 14;
        public float textLineSpacing = 20f;

        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "terminal01";
        public string gameId = "8S8FZ5CDJEOH";
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        public int barcodeTextTopSpacing = 5;

        [Header("Ticket Bet Values")]
        public int m_BetValue1, m_BetValue2, m_BetValue3, m_BetValue4;
        public int m_BetValue5, m_BetValue6, m_BetValue7, m_BetValue8;
        public int m_BetValue9, m_BetValue10, m_BetValue11, m_BetValue12;
        /// <summary>
        /// Each row holds two slots. Columns 0 and 2 are slot numbers as text, and columns 1 and 3
        /// are their amounts. Six rows of two give the twelve slots, filled in order 1 to 12.
        /// </summary>
        public string[,] ticketItems = new string[6, 4];

        [Header("Report Print Settings")]
        private int reportLeftOffset = 0;
        public int reportTopOffset = 50;
        public float reportLineSpacing = 20f;
        public int reportFontSize = 9;
        public int reportLabelWidth = 16;

        /// <summary>
        /// Fills the grid from the current bet fields and stamps currentDate day-first as
        /// dd/MM/yyyy. The date is set once here, so every ticket printed in the session carries
        /// the start-up date.
        /// </summary>
        void Start()
        {
            UpdateTicketItems();
            currentDate = System.DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void PrintTicket()
        {
            // The terminal line is refreshed from the stored "username" preference on every print.
            // PlayerPrefs returns an empty string when that key is absent.
            terminal = PlayerPrefs.GetString("username");
            // Keeps the "Ticket ID" line and the barcode on the same value.
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }

        /// <summary>
        /// Zeroes all twelve fields first, so slots missing from draws print nothing. Each drawno
        /// from "1" to "12" picks a slot, and the (int) cast drops any fraction, so 25.9 becomes
        /// 25. A repeated drawno keeps its last total, and other drawno values are only logged. The
        /// final UpdateTicketItems call makes the printed grid match.
        /// </summary>
        public void SetBetValuesFromDraws(List<ApiHandler.SimpleDraw> draws)
        {
            // Reset all ticket item values
            m_BetValue1 = m_BetValue2 = m_BetValue3 = m_BetValue4 = 0;
            m_BetValue5 = m_BetValue6 = m_BetValue7 = m_BetValue8 = 0;
            m_BetValue9 = m_BetValue10 = m_BetValue11 = m_BetValue12 = 0;

            foreach (var draw in draws)
            {
                string drawNo = draw.drawno;
                int total = (int)draw.drawtotal;

                switch (drawNo)
                {
                    case "1": m_BetValue1 = total; break;
                    case "2": m_BetValue2 = total; break;
                    case "3": m_BetValue3 = total; break;
                    case "4": m_BetValue4 = total; break;
                    case "5": m_BetValue5 = total; break;
                    case "6": m_BetValue6 = total; break;
                    case "7": m_BetValue7 = total; break;
                    case "8": m_BetValue8 = total; break;
                    case "9": m_BetValue9 = total; break;
                    case "10": m_BetValue10 = total; break;
                    case "11": m_BetValue11 = total; break;
                    case "12": m_BetValue12 = total; break;
                    default:
                        Debug.LogWarning($"Unhandled drawno: {drawNo}");
                        break;
                }
            }
            UpdateTicketItems();
        }


        /// <summary>
        /// PrintDirectly reads only this grid, so bet fields changed after this call are not
        /// printed until it runs again. Amounts become strings such as "0" or "40".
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
            ticketItems[4, 2] = "10"; ticketItems[4, 3] = m_BetValue10.ToString();
            ticketItems[5, 0] = "11"; ticketItems[5, 1] = m_BetValue11.ToString();
            ticketItems[5, 2] = "12"; ticketItems[5, 3] = m_BetValue12.ToString();
        }

        /// <summary>
        /// The bet fields are zeroed before printing. The rows still print because the page handler
        /// reads the ticketItems strings, not these fields.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
        {

            // reset 
            m_BetValue1 = m_BetValue2 = m_BetValue3 = m_BetValue4 = 0;
            m_BetValue5 = m_BetValue6 = m_BetValue7 = m_BetValue8 = 0;
            m_BetValue9 = m_BetValue10 = m_BetValue11 = m_BetValue12 = 0;


            int imageWidth = 512;
            int imageHeight = 128;

            // The texture is destroyed right after saving because the print handler reads the PNG
            // file, not the texture.
            Texture2D barcodeTexture = GenerateBarcode(text, imageWidth, imageHeight);
            // The name is built from the text, so printing the same text again overwrites the
            // earlier PNG.
            string fileName = $"Barcode_{text}.png";
            string printedFilePath = SaveBarcodeToFiles(barcodeTexture, fileName);
            Destroy(barcodeTexture);

            PrintDirectly(printedFilePath);
        }

        /// <summary>
        /// PureBarcode makes ZXing draw bars only, with no digits; the page handler prints the
        /// number separately below the image. Margin 10 adds a blank quiet zone around the bars.
        /// The raw pixel buffer is sized to the width and height ZXing reports, which is why the
        /// texture uses those values rather than the requested ones.
        /// </summary>
        private Texture2D GenerateBarcode(string text, int width, int height)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = width, Height = height, Margin = 10, PureBarcode = true }
            };

            var pixelData = writer.Write(text);
            Texture2D barcodeTexture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            barcodeTexture.LoadRawTextureData(pixelData.Pixels);
            barcodeTexture.Apply();
            return barcodeTexture;
        }

        /// <summary>
        /// Creates the folder if needed, overwrites any file of the same name and returns its full
        /// path for PrintDirectly. File errors are not caught here and reach the caller of
        /// PrintTicket.
        /// </summary>
        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] barcodeBytes = texture.EncodeToPNG();

            // External folder
            string externalFolder = @"C:\TeltaTec_Barcodes";
            if (!Directory.Exists(externalFolder))
                Directory.CreateDirectory(externalFolder);

            string externalPath = Path.Combine(externalFolder, fileName);
            File.WriteAllBytes(externalPath, barcodeBytes);

            Debug.Log("Barcode saved to: " + externalPath);
            return externalPath; // used for printing
        }


        /// <summary>
        /// Margins are in hundredths of an inch. Print raises PrintPage synchronously, so the
        /// handler reads field values as they are at that moment. The handler never sets
        /// HasMorePages, so the ticket is a single page.
        /// </summary>
        private void PrintDirectly(string filePath)
        {
            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) =>
            {
                float startX = textLeftOffset;
                float yPos = textTopOffset;
                float lineSpacing = textLineSpacing;

                Graphics gfx = args.Graphics;
                Font font = new Font("Consolas", textFontSize);
                Font boldFont = new Font("Consolas", textFontSize, FontStyle.Bold);
                Font barcodeNumFont = new Font("Consolas", textFontSize, FontStyle.Regular);
                Brush brush = Brushes.Black;

                // Collects the same lines for one log entry. Card icons appear there only as their
                // slot numbers.
                System.Text.StringBuilder printPreview = new System.Text.StringBuilder(); // Build string for preview

                // Ticket Info Header
                gfx.DrawString("Game Name: " + gameName, boldFont, brush, startX, yPos);
                printPreview.AppendLine("Game Name: " + gameName);
                yPos += lineSpacing;

                gfx.DrawString("Terminal: " + terminal, font, brush, startX, yPos);
                printPreview.AppendLine("Terminal: " + terminal);
                yPos += lineSpacing;

                gfx.DrawString("Game ID: " + gameId, font, brush, startX, yPos);
                printPreview.AppendLine("Game ID: " + gameId);
                yPos += lineSpacing;

                gfx.DrawString("Date: " + currentDate, font, brush, startX, yPos);
                printPreview.AppendLine("Date: " + currentDate);
                yPos += lineSpacing;

                gfx.DrawString("Ticket Time: " + ticketTime, font, brush, startX, yPos);
                printPreview.AppendLine("Ticket Time: " + ticketTime);
                yPos += lineSpacing;

                gfx.DrawString("Draw Time: " + drawTime, font, brush, startX, yPos);
                printPreview.AppendLine("Draw Time: " + drawTime);
                yPos += lineSpacing;

                gfx.DrawString("Total Point: " + totalPoint, font, brush, startX, yPos);
                printPreview.AppendLine("Total Point: " + totalPoint);
                yPos += lineSpacing;

                gfx.DrawString("Ticket ID: " + ticketId, font, brush, startX, yPos);
                printPreview.AppendLine("Ticket ID: " + ticketId);
                yPos += lineSpacing;

                gfx.DrawString("------------------------", font, brush, startX, yPos);
                printPreview.AppendLine("------------------------");
                yPos += lineSpacing;

                gfx.DrawString("No  Amount  No  Amount", boldFont, brush, startX, yPos);
                printPreview.AppendLine("No  Amount  No  Amount");
                yPos += lineSpacing;
                // The second advance leaves a blank gap between the column heading and the first
                // icon row.
                yPos += lineSpacing;

                // Only slots whose amount parses as a positive integer are kept. Entries are
                // paired two per printed row: if slots 2, 5 and 9 are nonzero, row one shows 2 and
                // 5 and row two shows 9 alone.
                List<(string, string)> itemPairs = new List<(string, string)>();
                for (int i = 0; i < ticketItems.GetLength(0); i++)
                {
                    if (int.TryParse(ticketItems[i, 1], out int val1) && val1 > 0)
                        itemPairs.Add((ticketItems[i, 0], ticketItems[i, 1]));

                    if (int.TryParse(ticketItems[i, 3], out int val2) && val2 > 0)
                        itemPairs.Add((ticketItems[i, 2], ticketItems[i, 3]));
                }

                // Each row is cardSize + 2 = 37 units tall. The right column starts 80 units right
                // of the left one. Each amount is drawn 40 units right of its 35-unit icon,
                // leaving a 5-unit gap, and 8 units down so it sits near the icon's middle.
                int cardSize = 35;
                float col1X = startX;
                float col2X = startX + 80;
                float amountOffsetX = 40;

                for (int i = 0; i < itemPairs.Count; i += 2)
                {
                    var (leftCard, leftAmount) = itemPairs[i];

                    // Print Card Icon
                    PrintCardIcon(gfx, leftCard, col1X, yPos, cardSize);

                    // Print Amount next to card icon
                    gfx.DrawString(leftAmount, font, brush, col1X + amountOffsetX, yPos + 8);


                    if (i + 1 < itemPairs.Count)
                    {
                        var (rightCard, rightAmount) = itemPairs[i + 1];

                            // **Card Icon + Amount Display**
                        PrintCardIcon(gfx, rightCard, col2X, yPos, cardSize);
                        gfx.DrawString(rightAmount, font, brush, col2X + amountOffsetX, yPos + 8);

                        printPreview.AppendLine($"{leftCard}: {leftAmount}  {rightCard}: {rightAmount}");
                    }
                    else
                    {
                        printPreview.AppendLine($"{leftCard}: {leftAmount}");
                    }
                    yPos += cardSize + 2;
                }

                gfx.DrawString("------------------------", font, brush, startX, yPos);
                printPreview.AppendLine("------------------------");
                yPos += lineSpacing;

                // Image.FromFile keeps the file locked until disposal. The using block releases
                // it, so a later print can overwrite the same PNG.
                using (Image barcodeImage = Image.FromFile(filePath))
                {
                    // The 512x128 source is stretched into targetWidth x targetHeight (280x60 by
                    // default). That changes the aspect ratio from 4 to about 4.67, which widens
                    // the bars but keeps their order.
                    Rectangle destRect = new Rectangle(leftOffset, (int)yPos, targetWidth, targetHeight);
                    gfx.DrawImage(barcodeImage, destRect);
                }

                // The barcode number goes below the drawn image plus barcodeTextTopSpacing.
                yPos += targetHeight + barcodeTextTopSpacing;

                gfx.DrawString(barcodeText ?? "", barcodeNumFont, brush, barcodeTextLeftOffset, yPos);
                printPreview.AppendLine(barcodeText);

                // Debug the entire print content in one log
                Debug.LogError("Printed Ticket Preview:\n" + printPreview.ToString());

                // Runs at the end of the page, zeroing the bet fields. ticketItems still holds the
                // printed strings.
                ResetCardPoints();
            };

            // Any exception raised by Print is logged and not rethrown, so the caller cannot tell
            // whether the ticket printed.
            try
            {
                printDoc.Print();
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError("Printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// System.Drawing cannot draw a Texture2D, so the icon loaded from Resources is re-encoded
        /// to a temporary PNG and read back as an Image. It is drawn into a size-by-size square,
        /// and the temp file is deleted after the using block releases its lock. A missing texture
        /// prints the slot number in bold instead. Any exception during encoding or file work
        /// prints the number in regular weight.
        /// </summary>
        private void PrintCardIcon(Graphics g, string cardName, float x, float y, int size)
        {
            try
            {
                string path = $"FruitTicketIcon/{cardName}";
                Texture2D cardTexture = Resources.Load<Texture2D>(path);

                if (cardTexture == null)
                {
                    Debug.LogWarning($"⚠️ Could not load card image: {path}");
                    g.DrawString(cardName, new Font("Consolas", 10, FontStyle.Bold), Brushes.Black, x, y);
                    return;
                }

                byte[] bytes = cardTexture.EncodeToPNG();
                // The file name includes the card name, so each slot number has its own temp file.
                string tempFilePath = Path.Combine(Application.persistentDataPath, $"TempCard_{cardName}.png");
                File.WriteAllBytes(tempFilePath, bytes);

                using (Image cardImage = Image.FromFile(tempFilePath))
                {
                    Rectangle destRect = new Rectangle((int)x, (int)y, size, size);
                    g.DrawImage(cardImage, destRect);
                }

                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError($"❌ Failed to print card icon {cardName}: {e.Message}");
                g.DrawString(cardName, new Font("Consolas", 10), Brushes.Black, x, y);
            }
        }

        /// <summary>
        /// Only clears the twelve fields. The grid strings stay as they are until UpdateTicketItems
        /// is called.
        /// </summary>
        public void ResetCardPoints()
        {
              m_BetValue1 = m_BetValue2 = m_BetValue3 = m_BetValue4 = 0;
              m_BetValue5 = m_BetValue6 = m_BetValue7 = m_BetValue8 = 0;
              m_BetValue9 = m_BetValue10 = m_BetValue11 = m_BetValue12 = 0;

            Debug.Log("Card points reset to zero.");
        }

        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        /// <summary>
        /// The preview is logged before printing, so it appears even if printing fails.
        /// </summary>
        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            ShowReportPreview(summaryData);

            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) =>
            {
                Graphics gfx = args.Graphics;
                Font font = new Font("Consolas", reportFontSize, FontStyle.Regular);
                Font boldFont = new Font("Consolas", reportFontSize, FontStyle.Bold);
                Brush brush = Brushes.Black;

                // Layout units match the ticket page. Each label is padded with PadRight so the
                // colons line up in monospaced Consolas: "Game Name" (9 characters) padded to 16
                // adds 7 spaces before ": ". Labels longer than the width are not cut.
                float startX = reportLeftOffset;
                float yPos = reportTopOffset;
                float lineSpacing = reportLineSpacing;

                // Both heading lines advance by double spacing, leaving a blank line after each.
                gfx.DrawString("For Amusement Only", boldFont, brush, startX, yPos); yPos += lineSpacing * 2;
                gfx.DrawString("Sunrise Parlour", boldFont, brush, startX, yPos); yPos += lineSpacing * 2;

                int labelWidth = reportLabelWidth;

                gfx.DrawString("Game Name".PadRight(labelWidth) + ": Lucky 12 Fruit", font, brush, startX, yPos); yPos += lineSpacing;
                gfx.DrawString("Retailer Name".PadRight(labelWidth) + ": " + summaryData.retailerName, font, brush, startX, yPos); yPos += lineSpacing;
                gfx.DrawString("From Date".PadRight(labelWidth) + ": " + summaryData.fromDate, font, brush, startX, yPos); yPos += lineSpacing;
                gfx.DrawString("To Date".PadRight(labelWidth) + ": " + summaryData.toDate, font, brush, startX, yPos); yPos += lineSpacing;
                gfx.DrawString("Sale Point".PadRight(labelWidth) + ": " + summaryData.salePoint, font, brush, startX, yPos); yPos += lineSpacing;
                gfx.DrawString("Win Point".PadRight(labelWidth) + ": " + summaryData.winPoint, font, brush, startX, yPos); yPos += lineSpacing;
                gfx.DrawString("Claim Point".PadRight(labelWidth) + ": " + summaryData.claimPoint, font, brush, startX, yPos); yPos += lineSpacing;
                gfx.DrawString("Commi Point".PadRight(labelWidth) + ": " + summaryData.commiPoint, font, brush, startX, yPos); yPos += lineSpacing;
                gfx.DrawString("NTP Point".PadRight(labelWidth) + ": " + summaryData.ntpPoint, font, brush, startX, yPos); yPos += lineSpacing;
            };

            try
            {
                printDoc.Print();
                // Logged only when Print returns without throwing.
                Debug.Log("Report summary printed successfully");
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Report printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Values appear unpadded. The verbatim string keeps the source indentation and line breaks
        /// in the log.
        /// </summary>
        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            Debug.Log($@"
            For Amusement Only

            Sunrise Parlour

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
