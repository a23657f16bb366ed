/*
 * Builds and prints a bet ticket, and separately a report summary, from a Unity scene. Callers
 * fill per-draw bet totals through AddBetValue or SetBetValuesFromDraws. PrintTicket then takes a
 * sorted snapshot of those totals and empties the store. It renders the barcode text as a CODE_128
 * image with ZXing, saves it as a PNG in a fixed folder, and sends a single System.Drawing page to
 * the default printer that reads the PNG back. Before printing, the same text is written to the
 * Unity log as a preview. The report path only formats fields of the summary data it is given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace FunRoulette
{
    public class BarcodeGenerator_FunRoullete : MonoBehaviour
    {
        // ===== UI ELEMENTS =====
        [Header("UI")]
        public Button printButton;
        // ===== DATA =====
        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        // ===== BARCODE PRINT SETTINGS =====
        [Header("Barcode Print Settings")]
        public int targetWidth = 280;
        /// <summary>
        /// Together with targetWidth, this is the rectangle the barcode image is stretched into on
        /// the page, whatever its generated pixel size; targetHeight also moves the cursor down
        /// before the barcode number.
        /// </summary>
        public int targetHeight = 60;
        /// <summary>
        /// Left edge of the barcode image; its top comes from the running text cursor after the
        /// item rows, not from a fixed offset.
        /// </summary>
        public int leftOffset = 50;
        public int topOffset = 30;

        // ===== TEXT PRINT SETTINGS =====
        [Header("Text Print Settings")]
        public int textLeftOffset = 50;
        /// <summary>
        /// Starting cursor for the ticket text; every line, including each item row, advances it by
        /// textLineSpacing, so the ticket grows with the number of rows.
        /// </summary>
        public int textTopOffset = 30;
        /// <summary>
        /// Size used for all three ticket fonts.
        /// </summary>
        public int textFontSize = 14;
        public float textLineSpacing = 20;

        // ===== TICKET INFO =====
        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "demo01";
        public string gameId = "8S8FZ5CDJEOH";
        /// <summary>
        /// Filled in Start from the local clock as dd/MM/yyyy, so the printed date is the day the
        /// component started, not the day of printing.
        /// </summary>
        public string currentDate = "";
        /// <summary>
        /// drawTime, ticketTime and totalPoint are printed as held; nothing in this class updates
        /// them.
        /// </summary>
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        /// <summary>
        /// Overwritten with barcodeText on each PrintTicket call.
        /// </summary>
        public string ticketId = "0529837594";

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        /// <summary>
        /// Vertical gap between the bottom of the barcode image and the number printed under it.
        /// </summary>
        public int barcodeTextTopSpacing = 5;

        /// <summary>
        /// Accumulated bet amount per draw number; repeated draw numbers are summed, and the store
        /// is emptied each time a ticket is generated.
        /// </summary>
        private readonly Dictionary<string, float> betValues = new Dictionary<string, float>();

        void Start()
        {
        

            if (printButton != null)
            {
                // Uses the barcodeText value current at click time, since PrintTicket reads the
                // field rather than capturing a copy.
                printButton.onClick.AddListener(() => PrintTicket());
            }
            else
            {
                Debug.LogWarning("Print Button not assigned.");
            }

            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void PrintTicket()
        {
            // The terminal line shows the name stored under "username" at print time, replacing
            // any inspector value.
            terminal = PlayerPrefs.GetString("username");
            // Keeps the printed Ticket ID line equal to the number encoded in the barcode.
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }

        public void ClearBetValues()
        {
            betValues.Clear();
        }

        public void AddBetValue(string drawNo, float amount)
        {
            // Empty draw numbers and zero or negative amounts are dropped, so a draw appears on
            // the ticket only with a positive total.
            if (string.IsNullOrEmpty(drawNo) || amount <= 0f)
            {
                return;
            }

            // TryGetValue leaves currentAmount at 0 for a new key, so the first bet stores the
            // amount and later ones add to it; adding 10 then 5 for "7" stores 15.
            betValues.TryGetValue(drawNo, out float currentAmount);
            betValues[drawNo] = currentAmount + amount;
        }

        public void SetBetValuesFromDraws(List<ApiHandler.SimpleDraw> draws)
        {
            // Replaces, rather than merges into, whatever totals were held before.
            ClearBetValues();

            foreach (ApiHandler.SimpleDraw draw in draws)
            {
                AddBetValue(draw.drawno, draw.drawtotal);
            }
        }

        private List<(string, string)> GetTicketItems()
        {
            List<string> sortedDrawNos = new List<string>(betValues.Keys);
            // Orders keys by numeric value, with "00" right after 36 and non-numeric keys last;
            // keys "10", "00", "2", "x" come out as 2, 10, 00, x.
            sortedDrawNos.Sort((a, b) => GetSortOrder(a).CompareTo(GetSortOrder(b)));

            List<(string, string)> ticketItems = new List<(string, string)>();
            foreach (string drawNo in sortedDrawNos)
            {
                // At most two decimals and no trailing zeros, so 10 prints as 10 and 2.5 as 2.5;
                // invariant culture keeps a dot separator whatever the machine locale.
                ticketItems.Add((drawNo, betValues[drawNo].ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)));
            }

            return ticketItems;
        }

        private static int GetSortOrder(string drawNo)
        {
            // "00" would parse as 0 and tie with "0", so it is given 37 to sort after every number
            // up to 36.
            if (drawNo == "00")
            {
                return 37;
            }

            // Keys that are not integers all get int.MaxValue and tie, so their relative order
            // after the sort is not fixed.
            return int.TryParse(drawNo, out int value) ? value : int.MaxValue;
        }

        /// <summary>
        /// Items are read and the store emptied before any image or printer work, so if generating,
        /// saving or printing throws, the bets are already cleared; the number printed under the
        /// bars is the barcodeText field, not this parameter.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
        {
            // Get valid items before printing
            var validItems = GetTicketItems();

            // Clear dictionary after getting items for this ticket.
            ClearBetValues();

            // Pixel size of the generated image only; it is scaled into targetWidth by
            // targetHeight when drawn.
            int textWidth = 512;  // change this as needed
            int textHeight = 128;  // change this as needed

            Texture2D barcodeTexture = GenerateBarcode(text, textWidth, textHeight);
            // The same barcode text gives the same file name, so an earlier PNG is overwritten
            // rather than kept.
            string fileName = "Barcode_" + text + ".png";
            string savedFilePath = SaveBarcodeToFiles(barcodeTexture, fileName);
            // The texture is released once its bytes are on disk; the print handler reads the
            // saved file, not the texture.
            Destroy(barcodeTexture);

            // Pass valid items to print function
            PrintDirectly(savedFilePath, validItems);
        }

        private Texture2D GenerateBarcode(string text, int width, int height)
        {
            // PureBarcode leaves out the human-readable text under the bars, which is drawn
            // separately on the page; Margin adds a blank quiet zone around them.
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
            // The ZXing pixel buffer holds four bytes per pixel, which fits the RGBA32 layout
            // loaded here; the writer may return a size other than the requested width and height,
            // so the texture takes pixelData's dimensions.
            Texture2D texture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(pixelData.Pixels);
            texture.Apply();

            return texture;
        }

        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] bytes = texture.EncodeToPNG();

            // A fixed absolute folder on drive C; together with System.Drawing printing, this
            // requires a Windows machine where that path can be created.
            string savePath = @"C:\TeltaTec_Barcodes";

            // ? Create folder if it doesn't exist
            if (!Directory.Exists(savePath))
            {
                // Errors creating the folder or writing the file are not caught here and leave
                // GenerateAndPrintBarcode before anything is printed.
                Directory.CreateDirectory(savePath);
            }

            // ? Create file path
            string filePath = Path.Combine(savePath, fileName);

            // ? Save file
            File.WriteAllBytes(filePath, bytes);

            Debug.Log("Barcode saved to: " + filePath);

            return filePath;
        }

        private void PrintDirectly(string filePath, List<(string, string)> validItems)
        {
            // Show the calculated ticket text that is printed by the code.
            ShowTicketPreview(validItems);

            // The PrintPage handler runs inside pd.Print, so it reads the fields and the file as
            // they are at that moment; HasMorePages is never set, so everything goes onto one
            // page.
            PrintDocument pd = new PrintDocument();
            pd.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);
            pd.PrintPage += (sender, args) =>
            {
                System.Drawing.Graphics g = args.Graphics;

                // Consolas is monospaced, which the fixed-width padding in GetTicketRows needs for
                // the item and point columns to line up.
                System.Drawing.Font font = new System.Drawing.Font("Consolas", textFontSize);
                System.Drawing.Font boldFont = new System.Drawing.Font("Consolas", textFontSize, System.Drawing.FontStyle.Bold);
                System.Drawing.Font barcodeFont = new System.Drawing.Font("Consolas", textFontSize, System.Drawing.FontStyle.Regular);
                System.Drawing.Brush brush = System.Drawing.Brushes.Black;

                float x = textLeftOffset;
                float y = textTopOffset;
                float lineH = textLineSpacing;

                // ---------- top text ----------
                g.DrawString("Game Name: " + gameName, boldFont, brush, x, y);
                y += lineH;
                g.DrawString("Terminal: " + terminal, font, brush, x, y);
                y += lineH;
                g.DrawString("Game ID: " + gameId, font, brush, x, y);
                y += lineH;
                g.DrawString("Date: " + currentDate, font, brush, x, y);
                y += lineH;
                g.DrawString("Ticket Time: " + ticketTime, font, brush, x, y);
                y += lineH;
                g.DrawString("Draw Time: " + drawTime, font, brush, x, y);
                y += lineH;
                g.DrawString("Total Point: " + totalPoint, font, brush, x, y);
                y += lineH;
                g.DrawString("Ticket ID: " + ticketId, font, brush, x, y);
                y += lineH;

                // An extra 10-unit gap before each divider sets it apart from the text above.
                y += 10;
                g.DrawString("------------------------", font, brush, x, y);
                y += lineH;

                // ---------- header ----------
                g.DrawString("Item  Point  Item  Point", boldFont, brush, x, y);
                y += lineH;

                // ---------- ITEM → VALUE → ITEM → VALUE ----------
                foreach (string row in GetTicketRows(validItems))
                {
                    g.DrawString(row, font, brush, x, y);
                    y += lineH;
                }

                y += 10;
                g.DrawString("------------------------", font, brush, x, y);
                y += lineH;

                // ---------- barcode ----------
                using (System.Drawing.Image barcodeImg = System.Drawing.Image.FromFile(filePath))
                {
                    // Image.FromFile keeps the file open until the image is disposed; the using
                    // block releases it, so a later ticket with the same text can overwrite the
                    // PNG.
                    System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(
                        leftOffset,
                        (int)y,
                        targetWidth,
                        targetHeight
                    );

                    g.DrawImage(barcodeImg, destRect);
                }

                // Moves below the drawn barcode rectangle plus the configured gap, so the number
                // sits under the bars.
                y += targetHeight + barcodeTextTopSpacing;

                // ---------- barcode number ----------
                g.DrawString(barcodeText ?? "", barcodeFont, brush, barcodeTextLeftOffset, y);
            };

            // A printing failure, including an exception thrown inside the PrintPage handler such
            // as a missing PNG, is logged rather than rethrown.
            try
            {
                pd.Print();
            }
            catch (Exception ex)
            {
                Debug.LogError("Printing failed: " + ex.Message);
            }
        }

        private List<string> GetTicketRows(List<(string, string)> validItems)
        {
            List<string> rows = new List<string>();

            // Packs two items per row; five items give rows for items 0–1 and 2–3, then a half row
            // for item 4. Each field is left-padded to five characters, so longer values push the
            // later columns right.
            for (int i = 0; i < validItems.Count; i += 2)
            {
                if (i + 1 < validItems.Count)
                {
                    rows.Add(string.Format("{0,-5}  {1,-5}  {2,-5}  {3,-5}",
                        validItems[i].Item1,
                        validItems[i].Item2,
                        validItems[i + 1].Item1,
                        validItems[i + 1].Item2));
                }
                else
                {
                    rows.Add(string.Format("{0,-5}  {1,-5}",
                        validItems[i].Item1,
                        validItems[i].Item2));
                }
            }

            return rows;
        }

        /// <summary>
        /// Mirrors the printed layout into the Unity log line for line, so it must be kept in step
        /// with the PrintPage handler when the ticket format changes.
        /// </summary>
        private void ShowTicketPreview(List<(string, string)> validItems)
        {
            StringBuilder ticketText = new StringBuilder();

            ticketText.AppendLine("===== TICKET PREVIEW =====");
            ticketText.AppendLine("Game Name: " + gameName);
            ticketText.AppendLine("Terminal: " + terminal);
            ticketText.AppendLine("Game ID: " + gameId);
            ticketText.AppendLine("Date: " + currentDate);
            ticketText.AppendLine("Ticket Time: " + ticketTime);
            ticketText.AppendLine("Draw Time: " + drawTime);
            ticketText.AppendLine("Total Point: " + totalPoint);
            ticketText.AppendLine("Ticket ID: " + ticketId);
            ticketText.AppendLine();
            ticketText.AppendLine("------------------------");
            ticketText.AppendLine("Item  Point  Item  Point");

            foreach (string row in GetTicketRows(validItems))
            {
                ticketText.AppendLine(row);
            }

            ticketText.AppendLine();
            ticketText.AppendLine("------------------------");
            ticketText.AppendLine("[BARCODE]");
            ticketText.AppendLine(barcodeText);

            Debug.Log(ticketText.ToString());
        }
        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            // Show the calculated report text that is printed by the code.
            ShowReportPreview(summaryData);

            // Unlike the ticket, the layout uses fixed coordinates and a fixed font size instead
            // of inspector settings; the two header lines are shifted right by 50 and 80 units to
            // sit roughly centred.
            PrintDocument pd = new PrintDocument();
            pd.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);
            pd.PrintPage += (sender, args) =>
            {
                System.Drawing.Graphics g = args.Graphics;

                System.Drawing.Font regularFont = new System.Drawing.Font("Consolas", 12, System.Drawing.FontStyle.Regular);
                System.Drawing.Font boldFont = new System.Drawing.Font("Consolas", 12, System.Drawing.FontStyle.Bold);
                System.Drawing.Brush brush = System.Drawing.Brushes.Black;

                float x = 50;
                float y = 50;
                float lineH = 20;

                // Header text
                g.DrawString("For Amusement Only", boldFont, brush, x + 50, y);
                // The header lines take a double line height before the data lines start.
                y += lineH * 2;
                g.DrawString("Dream Casino", boldFont, brush, x + 80, y);
                y += lineH * 2;

                // Report summary data
                g.DrawString($"Retailer Name : {summaryData.retailerName}", regularFont, brush, x, y);
                y += lineH;
                g.DrawString($"From Date : {summaryData.fromDate}", regularFont, brush, x, y);
                y += lineH;
                g.DrawString($"To Date : {summaryData.toDate}", regularFont, brush, x, y);
                y += lineH;

                g.DrawString($"Sale Point : {summaryData.salePoint}", regularFont, brush, x, y);
                y += lineH;
                g.DrawString($"Win Point : {summaryData.winPoint}", regularFont, brush, x, y);
                y += lineH;
                g.DrawString($"Claim Point : {summaryData.claimPoint}", regularFont, brush, x, y);
                y += lineH;
                g.DrawString($"Commi Point : {summaryData.commiPoint}", regularFont, brush, x, y);
                y += lineH;
                g.DrawString($"NTP Point : {summaryData.ntpPoint}", regularFont, brush, x, y);
                y += lineH;
            };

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

        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            // A verbatim interpolated string keeps its line breaks and leading indentation in the
            // logged text.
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
