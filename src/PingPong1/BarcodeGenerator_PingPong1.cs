/*
 * Builds and prints a betting ticket. Bet values arrive as numbered draws and are copied into
 * twelve fields, then into a six-row grid. A print call renders a Code 128 barcode for
 * barcodeText, saves it as a PNG, and prints one page with the ticket header, the nonzero grid
 * entries and the barcode image. The page reads ticketItems and the header fields at print time,
 * so SetBetValuesFromDraws or UpdateTicketItems must run before a print for the grid to show the
 * current bets. A second path prints a fixed-layout report summary and logs the same text.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Graphics = System.Drawing.Graphics;
using Image = System.Drawing.Image;

namespace PingPong1
{
    public class BarcodeGenerator_PingPong1 : MonoBehaviour
    {
        [Header("UI")]
        public Button printButton;

        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        [Header("Barcode Print Settings")]
        public int targetWidth = 280;
        public int targetHeight = 60;
        /// <summary>
        /// Only the barcode image's left edge comes from this setting; its top follows the end of
        /// the text block.
        /// </summary>
        public int leftOffset = 50;
        public int topOffset = 30;


        [Header("Text Print Settings")]
        public int textLeftOffset = 50;
        public int textTopOffset = 30;
        public int textFontSize = 14;
        public float textLineSpacing = 20;

        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "terminal1";
        public string gameId = "8S8FZ5CDJEOH";
        /// <summary>
        /// Set once in Start as day/month/year and not refreshed afterwards, so it keeps the date
        /// the component started on.
        /// </summary>
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        public int barcodeTextTopSpacing = 5;


        [Header("Ticket Bet Values")]
        public int m_BetValue1 = 0;
        public int m_BetValue2 = 0;
        public int m_BetValue3 = 0;
        public int m_BetValue4 = 0;
        public int m_BetValue5 = 0;
        public int m_BetValue6 = 0;
        public int m_BetValue7 = 0;
        public int m_BetValue8 = 0;
        public int m_BetValue9 = 0;
        public int m_BetValue10 = 0;
        public int m_BetValue11 = 0;
        public int m_BetValue12 = 0;

        /// <summary>
        /// Six rows of two item/point pairs. Columns 0 and 2 hold item numbers and columns 1 and 3
        /// their points as text; for example, row 2 is 5, m_BetValue5, 6, m_BetValue6.
        /// </summary>
        public string[,] ticketItems = new string[6, 4];

        void Start()
        {
            if (printButton != null)
            {
                // Both this button and PrintTicket set terminal from the saved username and
                // ticketId from barcodeText before printing, so the header shows the current
                // values.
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
            // Fills the grid with the current values, zero at startup, so it is ready before any
            // draws arrive; zero entries are left off the printed page.
            UpdateTicketItems();
            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }
        public void PrintTicket()
        {
            // With printing switched off, the bet fields are zeroed and nothing is printed.
            // ticketItems is not refreshed here, so it keeps its last values until
            // UpdateTicketItems runs.
            if (UIManager.Instance.isPrintON == false)
            {
                m_BetValue1 = m_BetValue2 = m_BetValue3 = m_BetValue4 = m_BetValue5 = m_BetValue6 = 0;
                m_BetValue7 = m_BetValue8 = m_BetValue9 = m_BetValue10 = m_BetValue11 = m_BetValue12 = 0;
                return;
            }
            terminal = PlayerPrefs.GetString("username");
            
            ticketId = barcodeText;
            
            GenerateAndPrintBarcode(barcodeText);
        }


        /// <summary>
        /// Maps each draw's drawno text "1" to "12" onto the matching field and then rebuilds the
        /// grid. Fields with no draw stay 0, and a repeated drawno keeps the last value. Any other
        /// text, such as "01" or "13", is logged and ignored.
        /// </summary>
        public void SetBetValuesFromDraws(List<ApiHandler.SimpleDraw> draws)
        {
            // Reset all to 0
            m_BetValue1 = m_BetValue2 = m_BetValue3 = m_BetValue4 = m_BetValue5 = m_BetValue6 = 0;
            m_BetValue7 = m_BetValue8 = m_BetValue9 = m_BetValue10 = m_BetValue11 = m_BetValue12 = 0;

            foreach (var draw in draws)
            {
                string drawKey = draw.drawno;
                // drawtotal, not drawqty, is what ends up printed as the item's points.
                int value = (int)draw.drawtotal;

                switch (drawKey)
                {
                    case "1": m_BetValue1 = value; break;
                    case "2": m_BetValue2 = value; break;
                    case "3": m_BetValue3 = value; break;
                    case "4": m_BetValue4 = value; break;
                    case "5": m_BetValue5 = value; break;
                    case "6": m_BetValue6 = value; break;
                    case "7": m_BetValue7 = value; break;
                    case "8": m_BetValue8 = value; break;
                    case "9": m_BetValue9 = value; break;
                    case "10": m_BetValue10 = value; break;
                    case "11": m_BetValue11 = value; break;
                    case "12": m_BetValue12 = value; break;
                    default:
                        Debug.LogWarning("Unhandled drawno: " + drawKey);
                        break;
                }
            }

            UpdateTicketItems(); // Refresh the grid
        }

        /// <summary>
        /// Row i holds items 2i+1 and 2i+2; for example, row 5 holds 11 and 12. Only the point
        /// columns change between calls.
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
        /// Zeroes the twelve bet fields, but the page is drawn from ticketItems, which still holds
        /// the values from the last UpdateTicketItems call; the zeros only appear after the next
        /// refresh. The barcode is written to disk and the texture freed, and the print job then
        /// loads the image back from that path.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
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

            int width = 512;
            int height = 128;

            Texture2D barcodeTexture = GenerateBarcode(text, width, height);
            string fileName = $"Barcode_{text}.png";
            string filePath = SaveBarcodeToFiles(barcodeTexture, fileName);
            Destroy(barcodeTexture);

            PrintDirectly(filePath);
        }

        /// <summary>
        /// PureBarcode gives bars only, with no human-readable caption; the page prints that text
        /// separately. ZXing returns RGBA bytes, four per pixel, which matches the RGBA32 texture,
        /// so LoadRawTextureData can copy them directly.
        /// </summary>
        private Texture2D GenerateBarcode(string text, int width, int height)
        {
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

            PixelData pixelData = writer.Write(text);
            Texture2D barcodeTexture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            // Unity treats the first row of raw data as the bottom row. Every row of a 1D barcode
            // is identical, so this vertical flip has no visible effect.
            barcodeTexture.LoadRawTextureData(pixelData.Pixels);
            barcodeTexture.Apply();
            return barcodeTexture;
        }

        /// <summary>
        /// Writes the PNG into a fixed folder on the C: drive and creates the folder on first use.
        /// The file name is built from the barcode text, so printing the same text again overwrites
        /// the earlier file.
        /// </summary>
        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] png = texture.EncodeToPNG();

            string folderPath = @"C:\TeltaTec_Barcodes";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            string fullPath = Path.Combine(folderPath, fileName);
            File.WriteAllBytes(fullPath, png);

            Debug.Log("Barcode saved to: " + fullPath);
            return fullPath;
        }

        /// <summary>
        /// Prints to the default printer. The layout runs inside the PrintPage handler, which is
        /// called during Print(), so all fields are read at that moment rather than when the
        /// handler is attached. HasMorePages is never set, so exactly one page is produced.
        /// </summary>
        private void PrintDirectly(string filePath)
        {
            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;
                Font normalFont = new Font("Consolas", textFontSize);
                Font boldFont = new Font("Consolas", textFontSize, FontStyle.Bold);
                Font barcodeFont = new Font("Consolas", textFontSize, FontStyle.Regular);
                Brush brush = Brushes.Black;

                float x = textLeftOffset;
                float y = textTopOffset;
                float lineSpacing = textLineSpacing;

                g.DrawString("Game Name: " + gameName, boldFont, brush, x, y); y += lineSpacing;
                g.DrawString("Terminal: " + terminal, normalFont, brush, x, y); y += lineSpacing;
                g.DrawString("Game ID: " + gameId, normalFont, brush, x, y); y += lineSpacing;
                g.DrawString("Date: " + currentDate, normalFont, brush, x, y); y += lineSpacing;
                g.DrawString("Ticket Time: " + ticketTime, normalFont, brush, x, y); y += lineSpacing;
                g.DrawString("Draw Time: " + drawTime, normalFont, brush, x, y); y += lineSpacing;
                g.DrawString("Total Point: " + totalPoint, normalFont, brush, x, y); y += lineSpacing;
                g.DrawString("Ticket ID: " + ticketId, normalFont, brush, x, y); y += lineSpacing;

                y += 10;
                g.DrawString("------------------------", normalFont, brush, x, y); y += lineSpacing;
                g.DrawString("Item  Point  Item  Point", boldFont, brush, x, y); y += lineSpacing;

                // Keeps only entries whose point text parses to a number above zero, in grid order
                // 1 to 12. For example, bets on 3, 7 and 12 give (3,p3), (7,p7), (12,p12).
                List<(string, string)> validItems = new List<(string, string)>();

                for (int i = 0; i < ticketItems.GetLength(0); i++)
                {
                    if (int.TryParse(ticketItems[i, 1], out int val1) && val1 > 0)
                        validItems.Add((ticketItems[i, 0], ticketItems[i, 1]));

                    if (int.TryParse(ticketItems[i, 3], out int val2) && val2 > 0)
                        validItems.Add((ticketItems[i, 2], ticketItems[i, 3]));
                }

                // Packs the kept entries two per printed row, so the example above prints "3 p3 7
                // p7" and then "12 p12" alone. Each field is left-aligned and padded to five
                // characters so the columns line up in the monospaced font.
                for (int i = 0; i < validItems.Count; i += 2)
                {
                    string row = i + 1 < validItems.Count
                        ? $"{validItems[i].Item1,-5}  {validItems[i].Item2,-5}  {validItems[i + 1].Item1,-5}  {validItems[i + 1].Item2,-5}"
                        : $"{validItems[i].Item1,-5}  {validItems[i].Item2,-5}";

                    g.DrawString(row, normalFont, brush, x, y); y += lineSpacing;
                }

                y += 10;
                g.DrawString("------------------------", normalFont, brush, x, y); y += lineSpacing;

                // Disposing the image right after drawing releases the file handle on the PNG.
                using (Image barcodeImage = Image.FromFile(filePath))
                {
                    Rectangle dest = new Rectangle(leftOffset, (int)y, targetWidth, targetHeight);
                    g.DrawImage(barcodeImage, dest);
                }
                // The caption lands barcodeTextTopSpacing below the image's bottom edge. It prints
                // barcodeText, which equals ticketId on both print paths.
                y += targetHeight + barcodeTextTopSpacing;

                g.DrawString(barcodeText ?? "", barcodeFont, brush, barcodeTextLeftOffset, y);
            };

            // A failure in Print(), such as an unusable printer, is logged and not rethrown, so
            // the caller carries on.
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
        /// Logs a text preview first, then prints with fixed coordinates and a 12-point font
        /// instead of the inspector text settings. The two title lines are shifted right by 50 and
        /// 80 units and followed by a double line step; each data line then advances y by 20.
        /// </summary>
        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            ShowReportPreview(summaryData);

            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;
                Font normalFont = new Font("Consolas", 12);
                Font boldFont = new Font("Consolas", 12, FontStyle.Bold);
                Brush brush = Brushes.Black;

                float x = 50;
                float y = 50;
                float lineSpacing = 20;

                g.DrawString("For Amusement Only", boldFont, brush, x + 50, y);
                y += lineSpacing * 2;

                g.DrawString("Demo Arcade", boldFont, brush, x + 80, y);
                y += lineSpacing * 2;

                g.DrawString("Retailer Name : " + summaryData.retailerName, normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("From Date : " + summaryData.fromDate, normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("To Date : " + summaryData.toDate, normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Sale Point : " + summaryData.salePoint, normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Win Point : " + summaryData.winPoint, normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Claim Point : " + summaryData.claimPoint, normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Commi Point : " + summaryData.commiPoint, normalFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("NTP Point : " + summaryData.ntpPoint, normalFont, brush, x, y);
                y += lineSpacing;
            };

            try
            {

                printDoc.Print();
                // This log only means Print() returned without throwing.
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
            Debug.Log($@"
            For Amusement Only

            Demo Arcade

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
