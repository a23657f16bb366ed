/*
 * Builds and prints a paper ticket and a report summary through System.Drawing printing. Draw
 * results fill twelve per-number totals, and UpdateTicketItems copies them into the 6x4
 * ticketItems grid. PrintTicket encodes barcodeText as a CODE_128 barcode, writes it as a PNG to a
 * fixed folder, then prints one page. That page is drawn from the public ticket fields, the
 * non-zero grid entries and the PNG read back from disk. The report path logs a text preview, then
 * draws a fixed layout from a ReportSummaryData value. Pages are drawn inside the PrintPage
 * handler while Print runs, so the PNG must still exist until Print returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using System.Drawing.Printing;
using System.Drawing;
using System.IO;
using UnityEngine.UI;
using static Lucky12Fruit.ApiHandler;
using Graphics = System.Drawing.Graphics;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;
using FontStyle = System.Drawing.FontStyle;

namespace HorseRace
{
    public class BarcodeGenerator_HorseRace : MonoBehaviour
    {
        [Header("UI")]
        public Button printButton;

        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        /// <summary>
        /// The box, in page units, into which the 512x128 barcode PNG is stretched when printed.
        /// leftOffset sets its x; its y comes from the running text position.
        /// </summary>
        [Header("Barcode Print Settings")]
        public int targetWidth = 280;
        public int targetHeight = 60;
        public int leftOffset = 50;
        public int topOffset = 30;

        /// <summary>
        /// Start point and line step for the printed text. Every line advances the pen by
        /// textLineSpacing, with 10 extra units before the table and 10 before the barcode.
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
        /// <summary>
        /// Overwritten in Start with the dd/MM/yyyy date at that moment, so it is not refreshed for
        /// each ticket.
        /// </summary>
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        /// <summary>
        /// Gap between the bottom of the barcode image and the barcodeText line printed under it.
        /// </summary>
        public int barcodeTextTopSpacing = 5;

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

        // 6x4 matrix: each row contains number and value pairs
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
            else Debug.LogWarning("Print Button not assigned.");

            // Fills the grid from the current totals. Zero totals are filtered out when printing,
            // so a print before any draw data shows an empty table.
            UpdateTicketItems();

            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void PrintTicket()
        {
            // GetString returns an empty string when the key was never saved, so the Terminal line
            // can print blank.
            terminal = PlayerPrefs.GetString("username");
            // The Ticket ID line and the barcode always carry the same value.
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }
        /// <summary>
        /// Maps each draw's drawno "1" through "12" to the matching total and then rebuilds
        /// ticketItems. Numbers with no draw stay 0, and a repeated drawno keeps the last draw's
        /// total. Other drawno strings are logged and skipped. An empty list gives all zeros, and a
        /// null list throws when enumerated.
        /// </summary>
        public void SetBetValuesFromDraws(List<SimpleDraw> draws)
        {
            // Reset bet values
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
                    default: Debug.LogWarning("Unhandled drawno: " + drawNo); break;
                }
            }

            UpdateTicketItems();
        }


        /// <summary>
        /// Row r holds numbers 2r+1 and 2r+2, with labels in columns 0 and 2 and their totals as
        /// strings in columns 1 and 3. For example, row 2 is "5", m_BetValue5, "6", m_BetValue6.
        /// The print handler reads this grid, not the fields.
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

        public void GenerateAndPrintBarcode(string text)
        {
            // Reset all bet values to 0 at the beginning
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

            // The fields were just zeroed without calling UpdateTicketItems, so the page still
            // prints whatever totals are already in ticketItems. The barcode is rendered at
            // 512x128 pixels and scaled to targetWidth by targetHeight on paper.
            int width = 512;
            int height = 128;

            Texture2D barcodeTexture = GenerateBarcode(text, width, height);

            // The same text gives the same file name, so printing that ticket again overwrites the
            // earlier PNG.
            string fileName = "Barcode_" + text + ".png";
            string fullPath = SaveBarcodeToFiles(barcodeTexture, fileName);
            // The texture is no longer needed once the PNG is on disk, because the print handler
            // opens the file rather than this texture.
            Destroy(barcodeTexture);

            PrintDirectly(fullPath);
        }


        /// <summary>
        /// ZXing writes CODE_128 bars into a width by height RGBA byte array with a margin of 10.
        /// PureBarcode leaves out the human-readable digits, which are drawn separately under the
        /// image on the page.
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

            var pixelData = barcodeWriter.Write(text);

            Texture2D barcodeTexture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            // The byte array holds four bytes per pixel, which matches RGBA32 as
            // LoadRawTextureData requires. Rows load bottom-up in Unity, but every row of a 1D
            // barcode is identical.
            barcodeTexture.LoadRawTextureData(pixelData.Pixels);
            barcodeTexture.Apply();

            return barcodeTexture;
        }

        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] pngBytes = texture.EncodeToPNG();

            // for Specific directory
            string directory = @"C:\TeltaTec_Barcodes";
            // The folder is created only when missing, and WriteAllBytes replaces any file of the
            // same name. The returned path is what the print handler later opens.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string fullPath = Path.Combine(directory, fileName);
            File.WriteAllBytes(fullPath, pngBytes);

            Debug.Log("Barcode saved to: " + fullPath);

            return fullPath;
        }

        /// <summary>
        /// Sends a single page to the default printer; the PrintPage lambda runs inside Print and
        /// reads the fields as they are at that moment. Only exceptions thrown by Print are caught
        /// and logged; failures while generating or saving the barcode reach the caller.
        /// </summary>
        void PrintDirectly(string filePath)
        {
            var printDoc = new PrintDocument();
            // Margins are in hundredths of an inch. The drawing below uses absolute coordinates
            // and never reads MarginBounds.
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;

                Font normalFont = new Font("Consolas", textFontSize);
                Font boldFont = new Font("Consolas", textFontSize, FontStyle.Bold);
                Font barcodeTextFont = new Font("Consolas", textFontSize, FontStyle.Regular);
                Brush textBrush = Brushes.Black;

                // With the defaults (top 30, spacing 20), eight info lines leave y at 190. The
                // extra 10 makes it 200, and the separator and header lines put the first table
                // row at 240.
                float x = textLeftOffset;
                float y = textTopOffset;
                float spacing = textLineSpacing;

                // --- Print Ticket Info ---
                g.DrawString($"Game Name: {gameName}", boldFont, textBrush, x, y); y += spacing;
                g.DrawString($"Terminal: {terminal}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Game ID: {gameId}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Date: {currentDate}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Ticket Time: {ticketTime}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Draw Time: {drawTime}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Total Point: {totalPoint}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Ticket ID: {ticketId}", normalFont, textBrush, x, y); y += spacing;
                y += 10; // Extra space before table

                // --- Table Header ---
                g.DrawString("------------------------", normalFont, textBrush, x, y); y += spacing;
                g.DrawString("Item  Point  Item  Point", boldFont, textBrush, x, y); y += spacing;

                // --- Print "Item Point" Pairs, Only if Parsed Value > 0 ---
                List<(string Item, string Point)> nonZeroPairs = new List<(string, string)>();

                // Each of the six rows adds up to two pairs in grid order, so numbers appear in
                // ascending order. A total that is zero, negative or not an integer is dropped.
                for (int i = 0; i < ticketItems.GetLength(0); i++)
                {
                    // Check if the string can be parsed to int and is greater than 0
                    if (int.TryParse(ticketItems[i, 1], out int value1) && value1 > 0)
                    {
                        nonZeroPairs.Add((ticketItems[i, 0], ticketItems[i, 1]));
                    }

                    if (int.TryParse(ticketItems[i, 3], out int value2) && value2 > 0)
                    {
                        nonZeroPairs.Add((ticketItems[i, 2], ticketItems[i, 3]));
                    }
                }

                // Print 2 columns per line
                for (int i = 0; i < nonZeroPairs.Count; i += 2)
                {
                    string line;
                    // Pairs are packed two per line regardless of their grid row. With totals only
                    // on 1, 4 and 12, the lines are "1 / 4" and then "12" alone. Each field is
                    // left-aligned to width 5, so longer values push later columns right.
                    if (i + 1 < nonZeroPairs.Count)
                    {
                        line = string.Format("{0,-5}  {1,-5}  {2,-5}  {3,-5}",
                            nonZeroPairs[i].Item1, nonZeroPairs[i].Item2,
                            nonZeroPairs[i + 1].Item1, nonZeroPairs[i + 1].Item2);
                    }
                    else
                    {
                        line = string.Format("{0,-5}  {1,-5}", nonZeroPairs[i].Item1, nonZeroPairs[i].Item2);
                    }

                    g.DrawString(line, normalFont, textBrush, x, y);
                    y += spacing;
                }

                y += 10; // Space before barcode
                g.DrawString("------------------------", normalFont, textBrush, x, y); y += spacing;

                // --- Print Barcode Image ---
                using (Image barcodeImage = Image.FromFile(filePath))
                {
                    // The box starts at the current y, so it moves down one spacing for each
                    // printed table line.
                    Rectangle dest = new Rectangle(leftOffset, (int)y, targetWidth, targetHeight);
                    g.DrawImage(barcodeImage, dest);
                }

                // --- Print Barcode Text Below ---
                y += targetHeight + barcodeTextTopSpacing;
                // The text lands targetHeight + barcodeTextTopSpacing below the image top, 65
                // units with the defaults. The ?? guard prints an empty line if barcodeText is
                // null.
                g.DrawString(this.barcodeText ?? "", barcodeTextFont, textBrush, barcodeTextLeftOffset, y);
            };

            try
            {
                printDoc.Print();
            }
            catch (Exception ex)
            {
                Debug.LogError("Printing failed: " + ex.Message);
            }
        }


        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        /// <summary>
        /// Logs the preview first, then prints one page at fixed 12-point positions starting at
        /// 50,50 with 20-unit spacing. The two title lines are shifted right by 50 and 80 and
        /// followed by double spacing. Success is logged only when Print returns without throwing.
        /// </summary>
        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            // Show the report text view in debug console
            ShowReportPreview(summaryData);

            var printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;

                // Define fonts
                Font normalFont = new Font("Consolas", 12);
                Font boldFont = new Font("Consolas", 12, FontStyle.Bold);
                Brush textBrush = Brushes.Black;

                float x = 50;
                float y = 50;
                float spacing = 20f;

                // --- Print Report in the Required Format ---
                g.DrawString("For Amusement Only", boldFont, textBrush, x + 50, y);
                y += spacing * 2;
                g.DrawString("Star Arcade", boldFont, textBrush, x + 80, y);
                y += spacing * 2;

                g.DrawString($"Retailer Name : {summaryData.retailerName}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"From Date : {summaryData.fromDate}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"To Date : {summaryData.toDate}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Sale Point : {summaryData.salePoint}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Win Point : {summaryData.winPoint}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Claim Point : {summaryData.claimPoint}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"Commi Point : {summaryData.commiPoint}", normalFont, textBrush, x, y); y += spacing;
                g.DrawString($"NTP Point : {summaryData.ntpPoint}", normalFont, textBrush, x, y); y += spacing;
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

        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            // The verbatim string keeps its line breaks and leading indentation, so the logged
            // text includes those spaces.
            string reportText = $@"
            For Amusement Only

            Star Arcade

            Retailer Name : {summaryData.retailerName}
            From Date : {summaryData.fromDate}
            To Date : {summaryData.toDate}
            Sale Point : {summaryData.salePoint}
            Win Point : {summaryData.winPoint}
            Claim Point : {summaryData.claimPoint}
            Commi Point : {summaryData.commiPoint}
            NTP Point : {summaryData.ntpPoint}
            ";
            Debug.Log(reportText);
        }
    }
}
