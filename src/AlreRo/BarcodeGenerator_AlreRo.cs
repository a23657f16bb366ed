/*
 * Builds and prints a game ticket from a Unity scene. Bet totals for the numbers 0 to 9 come in
 * through SetBetValuesFromDraws. They are kept in the m_BetValue fields, and UpdateTicketItems
 * copies them as strings into the ticketItems grid. PrintTicket encodes the barcode text as a Code
 * 128 image and writes it as a PNG to a fixed folder on the C drive. It then uses System.Drawing
 * to draw that image on a page, with the ticket header lines and the non-zero bets, and sends the
 * page to the default printer. A separate path prints a report summary with its own fixed layout
 * and logs a text preview first.
 */
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using UnityEngine.UI;
using System.Text;
using System;
using static Lucky12Fruit.ApiHandler;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Graphics = System.Drawing.Graphics;

namespace AlreRo
{
    /// <summary>
    /// The ticket values are public Inspector fields that the print-page handler reads when the
    /// page is drawn, so anything changed before Print is called appears on the ticket.
    /// </summary>
    public class BarcodeGenerator_AlreRo : MonoBehaviour
    {
        [Header("UI")]
        public Button printButton;

        [Header("Barcode Data")]
        public string barcodeText = "1234567890"; // Unique identifier

        [Header("Barcode Print Settings")]
        public int targetWidth = 280;             // Target width for printing (in pixels)
        /// <summary>
        /// Together with targetWidth this is the rectangle the barcode PNG is stretched into on the
        /// page. The PNG is generated at 512 by 128, so the defaults of 280 by 60 scale it down.
        /// </summary>
        public int targetHeight = 60;              // Target height for printing (in pixels)
        public int leftOffset = 50;                   // X position for barcode (in pixels)
        public int topOffset = 30;                    // Y position for barcode (in pixels)

        [Header("Text Print Settings")]
        public int textLeftOffset = 50;           // X position for ticket text
        public int textTopOffset = 30;           // Y position for ticket text
        public int textFontSize = 14;             // Font size for ticket text
        /// <summary>
        /// This spacing is added to the running y position after each ticket line, so the eight
        /// header lines take eight times this value.
        /// </summary>
        public float textLineSpacing = 20;        // Space between lines (in pixels)

        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "usar4";
        public string gameId = "8S8FZ5CDJEOH";
        public string currentDate = ""; // Will be set in Start()
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;    // Fixed X position for "0529837594"
        /// <summary>
        /// The text under the barcode is placed at the barcode's top plus targetHeight plus this
        /// gap.
        /// </summary>
        public int barcodeTextTopSpacing = 5;     // Space between barcode and its text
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
        /// <summary>
        /// Each row holds two number and point pairs: columns 0 and 2 are numbers, 1 and 3 their
        /// points. UpdateTicketItems fills rows 0 to 4 only. Row 5 stays null and the print handler
        /// skips it, because int.TryParse fails on null.
        /// </summary>
        public string[,] ticketItems = new string[6, 4];
        /// <summary>
        /// Hooks up the print button, stamps today's date as day/month/year and builds ticketItems,
        /// so rows 0 to 4 hold strings before any draws arrive.
        /// </summary>
        private void Start()
        {
            // Ensure button is assigned
            if (printButton != null)
            {
                printButton.onClick.AddListener(() =>
                {
                    PrintTicket();
                });
            }
            else
            {
                Debug.LogWarning("Print Button not assigned.");
            }

            // Set current date
            currentDate = System.DateTime.Now.ToString("dd/MM/yyyy");
            UpdateTicketItems();
        }

        /// <summary>
        /// The terminal is read from the stored "username" preference at print time, which gives an
        /// empty string if none was saved. The header's ticket ID is set equal to the barcode text
        /// so that both read the same.
        /// </summary>
        public void PrintTicket()
        {
            terminal = PlayerPrefs.GetString("username");
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }

        /// <summary>
        /// Zeroes all ten values, then maps each draw's drawno string to its field and rebuilds
        /// ticketItems. Values are assigned, not summed, so when two draws share a number the later
        /// one wins. drawtotal is cast to int, dropping any fraction, so 12.9 becomes 12. Numbers
        /// other than "0" to "9" are only logged, and an empty list leaves every value at 0.
        /// </summary>
        public void SetBetValuesFromDraws(System.Collections.Generic.List<SimpleDraw> draws)
        {
            // Reset all values first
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

            foreach (var draw in draws)
            {
                string drawNo = draw.drawno;
                int drawTotal = (int)draw.drawtotal;

                switch (drawNo)
                {
                    case "0":
                        m_BetValue0 = drawTotal;
                        break;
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
                    default:
                        Debug.LogWarning("Unhandled drawno: " + drawNo);
                        break;
                }
            }

            // Update ticket items with the new values
            UpdateTicketItems();
        }


        /// <summary>
        /// Lays the ten numbers out two per row in the order 1-2, 3-4, 5-6, 7-8, 9-0, so 0 is
        /// printed last. Each call overwrites rows 0 to 4 from the current m_BetValue fields.
        /// </summary>
        public void UpdateTicketItems()
        {
            // Row 1: 1, 2
            ticketItems[0, 0] = "1";
            ticketItems[0, 1] = m_BetValue1.ToString();
            ticketItems[0, 2] = "2";
            ticketItems[0, 3] = m_BetValue2.ToString();

            // Row 2: 3, 4
            ticketItems[1, 0] = "3";
            ticketItems[1, 1] = m_BetValue3.ToString();
            ticketItems[1, 2] = "4";
            ticketItems[1, 3] = m_BetValue4.ToString();

            // Row 3: 5, 6
            ticketItems[2, 0] = "5";
            ticketItems[2, 1] = m_BetValue5.ToString();
            ticketItems[2, 2] = "6";
            ticketItems[2, 3] = m_BetValue6.ToString();

            // Row 4: 7, 8
            ticketItems[3, 0] = "7";
            ticketItems[3, 1] = m_BetValue7.ToString();
            ticketItems[3, 2] = "8";
            ticketItems[3, 3] = m_BetValue8.ToString();

            // Row 5: 9, 0
            ticketItems[4, 0] = "9";
            ticketItems[4, 1] = m_BetValue9.ToString();
            ticketItems[4, 2] = "0";
            ticketItems[4, 3] = m_BetValue0.ToString();
        }

        public void GenerateAndPrintBarcode(string text)
        {
            // All ten values are zeroed before printing. ticketItems is not rebuilt here, so the
            // page prints the strings written by the last UpdateTicketItems call.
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

            // Barcode image size for generation (high quality)
            int generationWidth = 512;
            int generationHeight = 128;
            Texture2D barcodeTexture = GenerateBarcode(text, generationWidth, generationHeight);

            // The file name is built from the barcode text, so that text may only contain
            // characters that are valid in a Windows file name.
            string fileName = "Barcode_" + text + ".png";
            string filePath = SaveBarcodeToFiles(barcodeTexture, fileName);
            // The texture can be destroyed once its PNG bytes are on disk, because the print
            // handler reads the file, not the texture.
            Destroy(barcodeTexture);

            PrintDirectly(filePath);
        }

        /// <summary>
        /// Encodes the text as Code 128 at the requested size with a margin of 10. PureBarcode
        /// keeps human-readable digits out of the image, and the print handler draws barcodeText
        /// under the bars itself.
        /// </summary>
        private Texture2D GenerateBarcode(string text, int width, int height)
        {
            var barcodeWriter = new BarcodeWriterPixelData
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

            PixelData pixelData = barcodeWriter.Write(text);
            // ZXing's buffer uses four bytes per pixel, the same size as RGBA32, so it loads as
            // raw data without conversion. Because the bars are black and white, the channel order
            // does not change the result.
            Texture2D texture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(pixelData.Pixels);
            texture.Apply();

            return texture;
        }

        /// <summary>
        /// Writes the PNG to a fixed folder, creating the folder when it is missing, and returns
        /// the full path that PrintDirectly later opens. An existing file with the same name is
        /// replaced.
        /// </summary>
        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] pngData = texture.EncodeToPNG();

            // Save directly to C:\ drive
            string folderPath = @"C:\TeltaTec_Barcodes"; // Create a dedicated folder
                                 
            // Ensure the directory exists
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            string path = Path.Combine(folderPath, fileName);
            File.WriteAllBytes(path, pngData);

            Debug.Log("Barcode saved to: " + path);
            return path;
        }

       
        /// <summary>
        /// Registers a handler that draws the whole ticket on one page, then calls Print, which
        /// raises PrintPage. The handler runs inside Print, so the PNG at filePath must still exist
        /// at that moment.
        /// </summary>
        private void PrintDirectly(string filePath)
        {
            PrintDocument pd = new PrintDocument();
            // Set margins to prevent clipping
            pd.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            pd.PrintPage += (object sender, PrintPageEventArgs args) =>
            {
                Graphics g = args.Graphics;

                // Fonts
                Font regularFont = new Font("Consolas", textFontSize);
                Font boldFont = new Font("Consolas", textFontSize, FontStyle.Bold);
                Font normalFont = new Font("Consolas", textFontSize, FontStyle.Regular);
                Brush brush = Brushes.Black;

                // Initial text position
                float xPos = textLeftOffset;
                float yPos = textTopOffset;
                float lineSpacing = textLineSpacing;

                // Draw ticket text block
                g.DrawString("Game Name: " + gameName, boldFont, brush, xPos, yPos); yPos += lineSpacing;
                g.DrawString("Terminal: " + terminal, regularFont, brush, xPos, yPos); yPos += lineSpacing;
                g.DrawString("Game ID: " + gameId, regularFont, brush, xPos, yPos); yPos += lineSpacing;
                g.DrawString("Date: " + currentDate, regularFont, brush, xPos, yPos); yPos += lineSpacing;
                g.DrawString("Ticket Time: " + ticketTime, regularFont, brush, xPos, yPos); yPos += lineSpacing;
                g.DrawString("Draw Time: " + drawTime, regularFont, brush, xPos, yPos); yPos += lineSpacing;
                g.DrawString("Total Point: " + totalPoint, regularFont, brush, xPos, yPos); yPos += lineSpacing;
                g.DrawString("Ticket ID: " + ticketId, regularFont, brush, xPos, yPos); yPos += lineSpacing;

                yPos += 10;
                g.DrawString("------------------------", regularFont, brush, xPos, yPos);
                yPos += lineSpacing;
                g.DrawString("Item  Point  Item  Point", boldFont, brush, xPos, yPos); yPos += lineSpacing;

                // Only numbers with a positive point value are listed, taken row by row, left then
                // right, giving the order 1, 2 … 9, 0. For example, with 1 at 10, 4 at 5 and 0 at
                // 20, the list is (1,10), (4,5), (0,20).
                List<(string Item, string Point)> displayList = new List<(string Item, string Point)>();
                for (int i = 0; i < ticketItems.GetLength(0); i++)
                {
                    int leftPoint;
                    if (int.TryParse(ticketItems[i, 1], out leftPoint) && leftPoint > 0)
                    {
                        displayList.Add((ticketItems[i, 0], ticketItems[i, 1]));
                    }

                    int rightPoint;
                    if (int.TryParse(ticketItems[i, 3], out rightPoint) && rightPoint > 0)
                    {
                        displayList.Add((ticketItems[i, 2], ticketItems[i, 3]));
                    }
                }

                // The filtered list is printed two entries per line, and an odd last entry gets a
                // half line. The example above prints 1/10 beside 4/5, then 0/20 alone. Each field
                // is left-aligned in five characters, which lines up only because Consolas is
                // monospaced.
                for (int i = 0; i < displayList.Count; i += 2)
                {
                    string row;
                    if (i + 1 < displayList.Count)
                        row = string.Format("{0,-5}  {1,-5}  {2,-5}  {3,-5}", displayList[i].Item, displayList[i].Point, displayList[i + 1].Item, displayList[i + 1].Point);
                    else
                        row = string.Format("{0,-5}  {1,-5}", displayList[i].Item, displayList[i].Point);

                    g.DrawString(row, regularFont, brush, xPos, yPos);
                    yPos += lineSpacing;
                }

                yPos += 10;
                g.DrawString("------------------------", regularFont, brush, xPos, yPos);
                yPos += lineSpacing;

                // Draw barcode image with left/top offsets
                using (System.Drawing.Image barcodeImage = System.Drawing.Image.FromFile(filePath))
                {
                    // The image is drawn at leftOffset and the current y. Because it is loaded
                    // inside a using block, it is disposed right after drawing and the file is not
                    // left locked.
                    Rectangle destRect = new Rectangle(leftOffset, (int)yPos, targetWidth, targetHeight);
                    g.DrawImage(barcodeImage, destRect);
                }

                // Move yPos below barcode to draw the text under it
                yPos += targetHeight + barcodeTextTopSpacing;

                // Draw barcode text under the barcode
                g.DrawString(barcodeText ?? "", normalFont, brush, barcodeTextLeftOffset, yPos);
            };

            // Print errors, such as having no printer installed, are logged and not rethrown, so
            // the caller carries on as if printing had finished.
            try
            {
                pd.Print();
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Public entry point for the report printout. It forwards to PrintReportDirectly, which
        /// logs a preview before printing.
        /// </summary>
        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        /// <summary>
        /// Unlike the ticket, the report uses fixed positions and a 12-point font instead of the
        /// Inspector settings. The two header lines are indented by an extra 50 and 80 pixels, and
        /// each is followed by a double gap.
        /// </summary>
        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            // Show preview in Unity console
            ShowReportPreview(summaryData);

            // Actual printing
            PrintDocument pd = new PrintDocument();

            pd.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);
            pd.PrintPage += (object sender, PrintPageEventArgs args) =>
            {
                Graphics g = args.Graphics;

                // Fonts and settings
                Font regularFont = new Font("Consolas", 12);
                Font boldFont = new Font("Consolas", 12, FontStyle.Bold);
                Brush brush = Brushes.Black;

                float xPos = 50;
                float yPos = 50;
                float lineSpacing = 20;

                // Header
                g.DrawString("For Amusement Only", boldFont, brush, xPos + 50, yPos);
                yPos += lineSpacing * 2;
                g.DrawString("Dream Casino", boldFont, brush, xPos + 80, yPos);
                yPos += lineSpacing * 2;

                // Report Data
                g.DrawString("Retailer Name : " + summaryData.retailerName, regularFont, brush, xPos, yPos);
                yPos += lineSpacing;
                g.DrawString("From Date : " + summaryData.fromDate, regularFont, brush, xPos, yPos);
                yPos += lineSpacing;
                g.DrawString("To Date : " + summaryData.toDate, regularFont, brush, xPos, yPos);
                yPos += lineSpacing;
                g.DrawString("Sale Point : " + summaryData.salePoint, regularFont, brush, xPos, yPos);
                yPos += lineSpacing;
                g.DrawString("Win Point : " + summaryData.winPoint, regularFont, brush, xPos, yPos);
                yPos += lineSpacing;
                g.DrawString("Claim Point : " + summaryData.claimPoint, regularFont, brush, xPos, yPos);
                yPos += lineSpacing;
                g.DrawString("Commi Point : " + summaryData.commiPoint, regularFont, brush, xPos, yPos);
                yPos += lineSpacing;
                g.DrawString("NTP Point : " + summaryData.ntpPoint, regularFont, brush, xPos, yPos);
                yPos += lineSpacing;


            };

            try
            {
                pd.Print();
                // Success is logged only if Print returns without throwing.
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception ex)
            {
                Debug.LogError("Report printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the same lines as the printed report to the Unity console, so the content can be
        /// checked without a printer.
        /// </summary>
        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            // Display in Unity console (optional preview)
            Debug.Log($"\r\n            For Amusement Only\r\n\r\n            Dream Casino\r\n\r\n            Retailer Name : {summaryData.retailerName}\r\n            From Date : {summaryData.fromDate}\r\n            To Date : {summaryData.toDate}\r\n            Sale Point : {summaryData.salePoint}\r\n            Win Point : {summaryData.winPoint}\r\n            Claim Point : {summaryData.claimPoint}\r\n            Commi Point : {summaryData.commiPoint}\r\n            NTP Point : {summaryData.ntpPoint}\r\n            ");
        }

        
    }
}
