/*
 * Builds and prints a ticket. A CODE_128 barcode is rendered with ZXing into a Unity texture,
 * saved as a PNG in a fixed folder, and read back from that file while System.Drawing.Printing
 * draws the page. The page holds the ticket fields, a three-column table of bet numbers and points
 * from betValues, the barcode image and its text. PrintTicket overwrites terminal from PlayerPrefs
 * and ticketId from barcodeText, so barcodeText and, through SetBetValuesFromDraws, betValues must
 * be set before it runs. Each print first logs a text preview, and PrintReportSummary prints a
 * separate summary page in the same manner.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using UnityEngine;
using UnityEngine.UI;

namespace AlleLio
{
    public class BarcodeGenerator_Metro : MonoBehaviour
    {
        /// <summary>
        /// Encoded into the barcode, used in the PNG file name, printed under the barcode and
        /// copied into ticketId by PrintTicket.
        /// </summary>
        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        /// <summary>
        /// Size and left position, in page units, of the rectangle the barcode image is scaled
        /// into; its vertical position follows the text drawn above it.
        /// </summary>
        [Header("Barcode Print Settings")]
        public int targetWidth = 280;
        public int targetHeight = 60;
        public int leftOffset = 50;
        public int topOffset = 30;

        /// <summary>
        /// Start position and per-line step for the printed ticket text; textFontSize sets all
        /// three ticket fonts.
        /// </summary>
        [Header("Text Print Settings")]
        public int textLeftOffset = 50;
        public int textTopOffset = 30;
        public int textFontSize = 14;
        public float textLineSpacing = 20f;

        [Header("UI")]
        public Button printButton;

        /// <summary>
        /// Printed as set, except terminal and ticketId, which PrintTicket replaces, and
        /// currentDate, which Start fills in dd/MM/yyyy form.
        /// </summary>
        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "demo01";
        public string gameId = "8S8FZ5CDJEOH";
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        /// <summary>
        /// The barcode text has its own left offset and is placed this gap below the barcode image.
        /// </summary>
        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        public int barcodeTextTopSpacing = 5;

        /// <summary>
        /// Maps a bet number string to its points; filled by SetBetValuesFromDraws and read at
        /// print time.
        /// </summary>
        public Dictionary<string, int> betValues = new Dictionary<string, int>();

        readonly int[] rightTableNumbers = {
            100,110,166,112,113,114,115,116,117,118,119,
            200,229,220,122,277,133,224,144,226,155,228,
            300,266,177,330,188,233,199,244,227,255,337,338,339,
            448,223,288,225,299,335,336,355,400,366,466,377,440,388,334,344,
            499,445,446,447,556,449,477,559,488,399,660,599,455,500,600,557,558,
            577,550,588,688,779,699,799,880,566,800,667,668,669,778,788,770,889,899,
            700,990,900,677,777,444,111,888,555,222,999,666,333,0
        };

        readonly int[] leftTableNumbers = {
            128,129,120,130,140,123,124,125,126,127,137,138,139,149,159,150,160,
            134,135,136,146,147,148,158,168,169,179,170,180,145,236,156,157,167,
            230,178,250,189,234,190,245,237,238,239,249,240,269,260,270,235,290,
            246,247,248,258,259,278,279,289,280,380,345,256,257,267,268,340, 350, 360,370,470,390,346,
            347,348,349,359,369,379,389,489,480,490,356,357,358,368,378,450,460,560,570,
            580,590,456,367,458,459,469,479,579,589,670,680,690,457,467,468,478,569,
            678,679,689,789,780,790,890,567,568,578
        };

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

            // Captured once when the component starts, not at print time.
            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void PrintTicket()
        {
            terminal = PlayerPrefs.GetString("username");
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }


        /// <summary>
        /// Replaces all entries with the positive draw totals; a draw whose total is 0 or less is
        /// dropped, and a repeated drawno keeps the last total.
        /// </summary>
        public void SetBetValuesFromDraws(List<ApiHandler.SimpleDraw> draws)
        {
            betValues.Clear();

            foreach (var draw in draws)
            {
                int total = draw.drawtotal;

                if (total > 0)
                {
                    betValues[draw.drawno] = total;
                }
            }
        }

        /// <summary>
        /// Each column is 4 characters for the number and 6 for the points, so the 30-character
        /// header lines up with three columns.
        /// </summary>
        const int BetColumns = 3;
        const string BetTableSeparator = "------------------------------";
        const string BetTableHeader    = "No. Point No. Point No. Point ";

        /// <summary>
        /// Rendering is fixed at 512x128 pixels; targetWidth and targetHeight only set the printed
        /// size. The texture is destroyed once encoded because printing reads the saved file.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
        {
            int width = 512;
            int height = 128;
            Texture2D barcodeTexture = GenerateBarcode(text, width, height);
            string sourcePath = SaveBarcodeToFiles(barcodeTexture, $"Barcode_{text}.png");
            Destroy(barcodeTexture);
            PrintDirectly(sourcePath);
        }

        /// <summary>
        /// PureBarcode leaves out human-readable text under the bars, which is printed separately,
        /// and Margin 10 adds a blank border. The texture takes its size from the returned pixel
        /// data.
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

            Texture2D tex = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            tex.LoadRawTextureData(pixelData.Pixels);
            tex.Apply();

            return tex;
        }

        /// <summary>
        /// Creates the folder when it is absent; File.WriteAllBytes replaces an earlier file of the
        /// same name, so reprinting one barcode reuses its file.
        /// </summary>
        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] bytes = texture.EncodeToPNG();
            string folderPath = @"C:\TeltaTec_Barcodes";

            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);

            string filePath = Path.Combine(folderPath, fileName);

            File.WriteAllBytes(filePath, bytes);

            return filePath;
        }

        /// <summary>
        /// Keeps only positive points. Ordinal sorting compares character by character, so "100"
        /// sorts before "99", while equal-length keys such as "007" and "120" come out in numeric
        /// order.
        /// </summary>
        private List<KeyValuePair<string, int>> GetSortedValidBets()
        {
            var valid = new List<KeyValuePair<string, int>>();

            foreach (var kvp in betValues)
            {
                if (kvp.Value > 0)
                    valid.Add(kvp);
            }

            // Sort by number string (lexicographic)
            valid.Sort((a, b) => string.Compare(a.Key, b.Key, StringComparison.Ordinal));

            return valid;
        }

        /// <summary>
        /// Packs bets three per row, left to right, with the remainder in the last row, so seven
        /// bets give rows of 3, 3 and 1. The format pads to at least 4 and 6 characters but never
        /// truncates, so a longer value shifts the later columns.
        /// </summary>
        private List<string> BuildBetRows(List<KeyValuePair<string, int>> validBets)
        {
            var rows = new List<string>();

            for (int i = 0; i < validBets.Count; i += BetColumns)
            {
                var sb = new System.Text.StringBuilder();

                for (int j = 0; j < BetColumns && i + j < validBets.Count; j++)
                {
                    sb.Append(string.Format("{0,-4}{1,-6}",
                        validBets[i + j].Key,
                        validBets[i + j].Value));
                }

                rows.Add(sb.ToString());
            }

            return rows;
        }

        /// <summary>
        /// Logs the ticket content to the Unity console; unlike the printed page it has no date
        /// line and lists draw time before ticket time.
        /// </summary>
        private void ShowTicketPreview()
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendLine("========== TICKET PREVIEW ==========");

            sb.AppendLine("Game Name   : " + gameName);
            sb.AppendLine("Terminal    : " + terminal);
            sb.AppendLine("Game ID     : " + gameId);
            sb.AppendLine("Draw Time   : " + drawTime);
            sb.AppendLine("Ticket Time : " + ticketTime);
            sb.AppendLine("Total Point : " + totalPoint);
            sb.AppendLine("Ticket ID   : " + ticketId);

            sb.AppendLine(BetTableSeparator);
            sb.AppendLine(BetTableHeader);
            sb.AppendLine(BetTableSeparator);

            foreach (var row in BuildBetRows(GetSortedValidBets()))
            {
                sb.AppendLine(row);
            }

            sb.AppendLine(BetTableSeparator);
            sb.AppendLine("Barcode: " + barcodeText);
            sb.AppendLine("====================================");

            Debug.Log(sb.ToString());
        }

        /// <summary>
        /// The PrintPage handler runs during doc.Print and never sets HasMorePages, so one page is
        /// printed. With the default offsets and one bet row, y reaches 190 after the fields, 260
        /// after the table head, 290 after the row and gap, and 310 after the separator. The
        /// barcode is drawn from 310 and its text at 375.
        /// </summary>
        private void PrintDirectly(string filePath)
        {
            ShowTicketPreview();

            PrintDocument doc = new PrintDocument();
            doc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);
            doc.PrintPage += (sender, args) =>
            {
                System.Drawing.Graphics g = args.Graphics;

                System.Drawing.Font lightFont = new System.Drawing.Font("Consolas", textFontSize);
                System.Drawing.Font boldFont = new System.Drawing.Font("Consolas", textFontSize, System.Drawing.FontStyle.Bold);
                System.Drawing.Font barcodeTextFont = new System.Drawing.Font("Consolas", textFontSize);

                Brush brush = Brushes.Black;

                float y = textTopOffset;
                float x = textLeftOffset;
                float step = textLineSpacing;

                g.DrawString("Game Name: " + gameName, boldFont, brush, x, y); y += step;
                g.DrawString("Terminal: " + terminal, lightFont, brush, x, y); y += step;
                g.DrawString("Game ID: " + gameId, lightFont, brush, x, y); y += step;
                g.DrawString("Date: " + currentDate, lightFont, brush, x, y); y += step;
                g.DrawString("Ticket Time: " + ticketTime, lightFont, brush, x, y); y += step;
                g.DrawString("Draw Time: " + drawTime, lightFont, brush, x, y); y += step;
                g.DrawString("Total Point: " + totalPoint, lightFont, brush, x, y); y += step;
                g.DrawString("Ticket ID: " + ticketId, lightFont, brush, x, y); y += step;

                y += 10;
                g.DrawString(BetTableSeparator, lightFont, brush, x, y); y += step;
                g.DrawString(BetTableHeader, boldFont, brush, x, y); y += step;
                g.DrawString(BetTableSeparator, lightFont, brush, x, y); y += step;

                foreach (var row in BuildBetRows(GetSortedValidBets()))
                {
                    g.DrawString(row, lightFont, brush, x, y);
                    y += step;
                }

                y += 10;
                g.DrawString(BetTableSeparator, lightFont, brush, x, y); y += step;

                // The saved PNG is loaded and disposed inside the handler, then scaled into
                // targetWidth by targetHeight at the current y.
                using (System.Drawing.Image img = System.Drawing.Image.FromFile(filePath))
                {
                    System.Drawing.Rectangle dest = new System.Drawing.Rectangle(leftOffset, (int)y, targetWidth, targetHeight);
                    g.DrawImage(img, dest);
                }

                y += targetHeight + barcodeTextTopSpacing;
                g.DrawString(barcodeText ?? "", barcodeTextFont, brush, barcodeTextLeftOffset, y);
            };

            // Exceptions from Print are logged and not rethrown, so callers receive no error.
            try
            {
                doc.Print();
            }
            catch (Exception ex)
            {
                Debug.LogError("Printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Public entry point that forwards to the report printer.
        /// </summary>
        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        /// <summary>
        /// Uses a fixed layout: left edge 50, top 50 and 20 units per line. Each of the two
        /// headings is followed by a double gap, and they are indented by 50 and 80.
        /// </summary>
        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            ShowReportPreview(summaryData);

            PrintDocument doc = new PrintDocument();
            doc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);
            doc.PrintPage += (sender, args) =>
            {
                System.Drawing.Graphics g = args.Graphics;

                System.Drawing.Font normalFont = new System.Drawing.Font("Consolas", 12);
                System.Drawing.Font boldFont = new System.Drawing.Font("Consolas", 12, System.Drawing.FontStyle.Bold);
                Brush brush = Brushes.Black;

                float x = 50;
                float y = 50;
                float lineHeight = 20;

                g.DrawString("For Amusement Only", boldFont, brush, x + 50, y);
                y += lineHeight * 2;

                g.DrawString("AlleLio", boldFont, brush, x + 80, y);
                y += lineHeight * 2;

                g.DrawString("Retailer Name : " + summaryData.retailerName, normalFont, brush, x, y); y += lineHeight;
                g.DrawString("From Date : " + summaryData.fromDate, normalFont, brush, x, y); y += lineHeight;
                g.DrawString("To Date : " + summaryData.toDate, normalFont, brush, x, y); y += lineHeight;
                g.DrawString("Sale Point : " + summaryData.salePoint, normalFont, brush, x, y); y += lineHeight;
                g.DrawString("Win Point : " + summaryData.winPoint, normalFont, brush, x, y); y += lineHeight;
                g.DrawString("Claim Point : " + summaryData.claimPoint, normalFont, brush, x, y); y += lineHeight;
                g.DrawString("Commi Point : " + summaryData.commiPoint, normalFont, brush, x, y); y += lineHeight;
                g.DrawString("NTP Point : " + summaryData.ntpPoint, normalFont, brush, x, y); y += lineHeight;
            };

            try
            {
                doc.Print();
                // Logged only when Print returns without throwing.
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception ex)
            {
                Debug.LogError("Report printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The verbatim string keeps its line breaks and leading spaces in the logged text.
        /// </summary>
        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            Debug.Log($@"
            For Amusement Only

            AlleLio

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
