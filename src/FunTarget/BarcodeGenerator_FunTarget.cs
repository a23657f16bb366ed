/*
 * Turns bet values and ticket fields into a printed receipt with a barcode, and separately prints
 * a report summary. Draw data enters through SetBetValuesFromDraws, which fills the ten bet fields
 * and copies them as strings into the ticketItems grid. The button or PrintTicket then renders
 * barcodeText as a Code 128 PNG on disk and prints one page with System.Drawing. That page reads
 * the ticket fields, the grid and the saved PNG at print time. The report path uses only the data
 * passed to it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using System.IO;
using System.Collections.Generic;

namespace FunTarget
{
    /// <summary>
    /// Ticket state lives in public inspector fields; the page-drawing lambdas read these fields
    /// directly instead of taking parameters, so whatever they hold when Print runs is what
    /// appears.
    /// </summary>
    public class BarcodeGenerator_FunTarget : MonoBehaviour
    {
        [Header("UI")]
        public Button printButton; // Print button

        /// <summary>
        /// One total per digit 0 to 9, written by SetBetValuesFromDraws and zeroed by
        /// GenerateAndPrintBarcode; they reach the printout only after UpdateTicketItems copies
        /// them into ticketItems.
        /// </summary>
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

        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        /// <summary>
        /// Placement and size of the barcode image on the printed page, in the print Graphics
        /// units; the 512 by 128 texture is scaled to targetWidth by targetHeight when drawn.
        /// </summary>
        [Header("Barcode Print Settings")]
        public int targetWidth = 280;
        public int targetHeight = 60;
        public int leftOffset = 50;
        public int topOffset = 30;

        /// <summary>
        /// Start point and vertical step for the text block; each printed line advances by
        /// textLineSpacing, and each dashed separator gets 10 extra units above it.
        /// </summary>
        [Header("Text Print Settings")]
        public int textLeftOffset = 50;
        public int textTopOffset = 30;
        public int textFontSize = 14;
        public float textLineSpacing = 20f;

        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "user01";
        public string gameId = "8S8FZ5CDJEOH";
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        public int barcodeTextTopSpacing = 5;

        /// <summary>
        /// Columns 0 and 2 hold digit labels and columns 1 and 3 their point strings. Only rows 0
        /// to 4 are filled, so row 5 stays null and is skipped at print time because int.TryParse
        /// fails on null.
        /// </summary>
        public string[,] ticketItems = new string[6, 4];


        void Start()
        {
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
            // Fills the grid from the inspector bet values, so a print before any draw data
            // arrives still finds number strings.
            UpdateTicketItems();

            // Set once here, so every ticket printed in this session carries the date the
            // component started.
            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void PrintTicket()
        {
            // PlayerPrefs.GetString returns an empty string when the key was never saved, leaving
            // the Terminal line blank.
            terminal = PlayerPrefs.GetString("username"); // Set to terminal ID from PlayerPrefs
            // The barcode and the Ticket ID line therefore show the same value.
            ticketId = barcodeText; // Use barcode text as ticket ID
            GenerateAndPrintBarcode(barcodeText);
        }

        /// <summary>
        /// Replaces rather than accumulates: all ten values are cleared first, so digits absent
        /// from draws end at 0, and when two draws share a drawno the later one wins. An empty list
        /// leaves every value at 0.
        /// </summary>
        public void SetBetValuesFromDraws(List<Lucky12Fruit.ApiHandler.SimpleDraw> draws)
        {
            // Reset all bet amounts to 0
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

            // Assign bet amounts based on the drawno
            foreach (var draw in draws)
            {
                string drawNo = draw.drawno;
                // The cast to int drops any fractional part, so a total of 12.9 becomes 12.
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
                        // Any drawno other than a single digit string, such as "10" or " 1", is
                        // logged and otherwise ignored.
                        Debug.LogWarning($"Unhandled drawno: {drawNo}");
                        break;
                }
            }


            // Without this, the grid keeps its previous strings and the printed items do not
            // change.
            UpdateTicketItems();
        }

        /// <summary>
        /// Lays digits out in printed order 1,2 / 3,4 / 5,6 / 7,8 / 9,0, so digit 0 sits in the
        /// last pair of row 4.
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
            ticketItems[4, 2] = "0";
            ticketItems[4, 3] = m_BetValue0.ToString();
        }

        /// <summary>
        /// Clears the bet fields but does not call UpdateTicketItems, so this page still prints the
        /// item strings last copied into ticketItems; the zeros appear only after the next
        /// UpdateTicketItems. The PNG must be saved before PrintDirectly because the page handler
        /// loads the image from that path.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
        {
            // Reset all bet amounts to 0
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


            // ZXing stretches the symbol to this size; the page later scales it again to
            // targetWidth by targetHeight.
            int textureWidth = 512;
            int textureHeight = 128;

            Texture2D barcode = GenerateBarcode(text, textureWidth, textureHeight);
            // Same text means same name, and File.WriteAllBytes replaces an existing file, so
            // reprinting a ticket overwrites its earlier PNG.
            string fileName = "Barcode_" + text + ".png";
            string filePath = SaveBarcodeToFiles(barcode, fileName);
            // Only the PNG on disk is used from here on; printing reads the file, not the texture.
            Destroy(barcode);
            PrintDirectly(filePath);
        }

        private Texture2D GenerateBarcode(string text, int width, int height)
        {
            // PureBarcode leaves out the human-readable text under the bars, which is why the page
            // draws barcodeText separately; Margin adds a blank quiet zone around the symbol.
            var writer = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.CODE_128,
                Options = new ZXing.Common.EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = 10,
                    PureBarcode = true
                }
            };
            // Pixels holds four bytes per pixel in RGBA order, matching RGBA32, so it loads raw.
            // Unity fills textures from the bottom row up, which flips the image vertically; a
            // one-dimensional barcode looks the same either way.
            var pixelData = writer.Write(text);
            Texture2D barcodeTexture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            barcodeTexture.LoadRawTextureData(pixelData.Pixels);
            barcodeTexture.Apply();
            return barcodeTexture;
        }

        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] pngData = texture.EncodeToPNG();
            string folderPath = @"C:\TeltaTec_Barcodes";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            string filePath = Path.Combine(folderPath, fileName);
            File.WriteAllBytes(filePath, pngData);
            Debug.Log("Barcode saved to: " + filePath);
            return filePath;
        }

        private void PrintDirectly(string filePath)
        {
            var pd = new System.Drawing.Printing.PrintDocument();
            // Margins are in hundredths of an inch, so each side gets a fifth of an inch.
            pd.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);

            // Runs inside pd.Print below. HasMorePages is never set, so everything must fit on one
            // page; content past the bottom edge is not printed.
            pd.PrintPage += (sender, args) =>
            {
                var g = args.Graphics;
                // All three fonts use textFontSize in points, so raising it without raising
                // textLineSpacing makes lines overlap.
                var font = new System.Drawing.Font("Consolas", textFontSize); // Use inspector value
                var boldFont = new System.Drawing.Font("Consolas", textFontSize, System.Drawing.FontStyle.Bold); // Use inspector value
                var barcodeTextFont = new System.Drawing.Font("Consolas", textFontSize, System.Drawing.FontStyle.Regular); // Use inspector value
                var brush = System.Drawing.Brushes.Black;

                // Dynamic positions from inspector
                float textX = textLeftOffset;
                float textY = textTopOffset;
                float lineSpacing = textLineSpacing;

                // Print text above barcode with dynamic positions
                g.DrawString("Game Name: " + gameName, boldFont, brush, textX, textY);
                textY += lineSpacing;
                g.DrawString("Terminal: " + terminal, font, brush, textX, textY);
                textY += lineSpacing;
                g.DrawString("Game ID: " + gameId, font, brush, textX, textY);
                textY += lineSpacing;
                g.DrawString("Date: " + currentDate, font, brush, textX, textY);
                textY += lineSpacing;
                g.DrawString("Ticket Time: " + ticketTime, font, brush, textX, textY);
                textY += lineSpacing;
                g.DrawString("Draw Time: " + drawTime, font, brush, textX, textY);
                textY += lineSpacing;
                g.DrawString("Total Point: " + totalPoint, font, brush, textX, textY);
                textY += lineSpacing;
                g.DrawString("Ticket ID: " + ticketId, font, brush, textX, textY);
                textY += lineSpacing;

                // Add blank lines between ticket details and item details using textY
                textY += 10f;

                // Print dotted line before item details
                g.DrawString("------------------------", font, brush, textX, textY);
                textY += lineSpacing;

                g.DrawString("Item  Point  Item  Point", boldFont, brush, textX, textY);
                textY += lineSpacing;

                // Collect valid item-point pairs, excluding empty or invalid entries
                var itemsToPrint = new List<(string Item, string Point)>();
                // Scans row by row so items keep the 1 to 9 then 0 order; pairs whose point is 0,
                // negative, empty or null are dropped.
                for (int i = 0; i < ticketItems.GetLength(0); i++)
                {
                    // Only add pairs where the point is not empty or invalid (e.g., "0")
                    if (int.TryParse(ticketItems[i, 1], out int point1) && point1 > 0)
                    {
                        itemsToPrint.Add((ticketItems[i, 0], ticketItems[i, 1]));
                    }
                    if (int.TryParse(ticketItems[i, 3], out int point2) && point2 > 0)
                    {
                        itemsToPrint.Add((ticketItems[i, 2], ticketItems[i, 3]));
                    }
                }

                // Print items in two columns
                for (int i = 0; i < itemsToPrint.Count; i += 2)
                {
                    string line;
                    if (i + 1 < itemsToPrint.Count)
                    {
                        // Two items in the row
                        line = string.Format("{0,-5}  {1,-5}  {2,-5}  {3,-5}",
                            itemsToPrint[i].Item, itemsToPrint[i].Point,
                            itemsToPrint[i + 1].Item, itemsToPrint[i + 1].Point);
                    }
                    else
                    {
                        // Single item in the last row
                        line = string.Format("{0,-5}  {1,-5}",
                            itemsToPrint[i].Item, itemsToPrint[i].Point);
                    }
                    g.DrawString(line, font, brush, textX, textY);
                    textY += lineSpacing;
                }

                // Add blank lines between item details and barcode using textY
                textY += 10f;

                // Print dotted line before barcode
                g.DrawString("------------------------", font, brush, textX, textY);
                textY += lineSpacing;

                // Draw the image on the page at the specified offset and size
                using (var barcodeImage = System.Drawing.Image.FromFile(filePath))
                {
                    // Use inspector values for barcode position and size
                    var destRect = new System.Drawing.Rectangle(
                        leftOffset,
                        (int)textY, // Use textY for positioning below the blank line
                        targetWidth,
                        targetHeight
                    );

                    g.DrawImage(barcodeImage, destRect);
                }

                // Update textY after barcode position and size are set
                textY += targetHeight + barcodeTextTopSpacing;

                // Print the barcode text below the barcode with dynamic position
                g.DrawString(barcodeText ?? "", barcodeTextFont, brush, barcodeTextLeftOffset, textY);
            };

            // Exceptions thrown while printing, including from loading the image inside the
            // handler, are caught here and only logged; the caller gets no signal.
            try
            {
                // Print the document directly without showing a dialog
                pd.Print();
            }
            catch (Exception ex)
            {
                Debug.LogError("Printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards to PrintReportDirectly.
        /// </summary>
        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        /// <summary>
        /// Unlike the ticket, the report uses fixed 12 pt fonts, 20-unit spacing and 50-unit
        /// padding, and ignores the text print settings fields.
        /// </summary>
        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            // Log a preview of what will be printed
            ShowReportPreview(summaryData);

            var pd = new System.Drawing.Printing.PrintDocument();
            pd.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);

            pd.PrintPage += (sender, args) =>
            {
                var g = args.Graphics;
                var font = new System.Drawing.Font("Consolas", 12);
                var boldFont = new System.Drawing.Font("Consolas", 12, System.Drawing.FontStyle.Bold);
                var brush = System.Drawing.Brushes.Black;
                float lineSpacing = 20f;

                // Define left padding
                float x = 50f; // Left padding

                // Start positions
                float y = 50f; // Top padding

                // For Amusement Only
                g.DrawString("For Amusement Only", boldFont, brush, x + 50f, y);
                // Doubling the spacing leaves one empty line under each heading.
                y += lineSpacing * 2; // Blank space

                // Dream Casino
                g.DrawString("Dream Casino", boldFont, brush, x + 80f, y);
                y += lineSpacing * 2; // Blank space

                // Retailer details with blank spaces
                g.DrawString($"Retailer Name : {summaryData.retailerName}", font, brush, x, y);
                y += lineSpacing;
                g.DrawString($"From Date : {summaryData.fromDate}", font, brush, x, y);
                y += lineSpacing;
                g.DrawString($"To Date : {summaryData.toDate}", font, brush, x, y);
                y += lineSpacing;
                g.DrawString($"Sale Point : {summaryData.salePoint}", font, brush, x, y);
                y += lineSpacing;
                g.DrawString($"Win Point : {summaryData.winPoint}", font, brush, x, y);
                y += lineSpacing;
                g.DrawString($"Claim Point : {summaryData.claimPoint}", font, brush, x, y);
                y += lineSpacing;
                g.DrawString($"Commi Point : {summaryData.commiPoint}", font, brush, x, y);
                y += lineSpacing;
                g.DrawString($"NTP Point : {summaryData.ntpPoint}", font, brush, x, y);
                y += lineSpacing;
            };

            // Failures are caught and logged. The success message is logged only when Print
            // returns without throwing.
            try
            {
                pd.Print();
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception ex)
            {
                Debug.LogError("Report printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The verbatim string keeps the source line breaks and indentation, so the log shows the
        /// report lines with leading spaces.
        /// </summary>
        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            // Show preview in console for testing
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
