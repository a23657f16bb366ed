/*
 * Sends text straight to a named Windows printer through the winspool print spooler API, with no
 * print dialog. SendStringToPrinter opens the printer, starts a one-page RAW document and writes
 * the text as ASCII bytes. It then ends the page, the document and the printer handle in that
 * order. The document description is marshaled into unmanaged memory for StartDocPrinter and freed
 * afterwards.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class RawPrinterHelper
{
    [DllImport("winspool.Drv", EntryPoint = "OpenPrinter", SetLastError = true, CharSet = CharSet.Auto)]
    public static extern bool OpenPrinter(string pPrinterName, out IntPtr hPrinter, IntPtr pDefault);

    [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true)]
    public static extern bool ClosePrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "StartDocPrinter", SetLastError = true)]
    public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 Level, IntPtr pDocInfo);

    [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true)]
    public static extern bool StartPagePrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true)]
    public static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, Int32 dwCount, out Int32 dwWritten);

    [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true)]
    public static extern bool EndPagePrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true)]
    public static extern bool EndDocPrinter(IntPtr hPrinter);

    /// <summary>
    /// Mirrors the Win32 DOC_INFO_1 layout with ANSI strings; the level 1 passed to StartDocPrinter
    /// selects this structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct DocInfo1
    {
        [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
        [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
        [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
    }

    // Send raw text to printer
    public static bool SendStringToPrinter(string printerName, string text)
    {
        IntPtr hPrinter;
        if (OpenPrinter(printerName, out hPrinter, IntPtr.Zero))
        {
            // ASCII encoding turns any character outside 0–127 into '?', and the appended newline
            // ends the last line.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text + "\n");
            int dwWritten;
            // The write is wrapped in a RAW document and page; the result is returned as is and
            // dwWritten is not checked against the length.
            bool result = false;
            // The RAW data type passes the bytes to the printer without driver formatting.
            DocInfo1 docInfo = new DocInfo1 { pDocName = "Raw Document", pOutputFile = null, pDataType = "RAW" };
            IntPtr pDocInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DocInfo1)));
            try
            {
                // fDeleteOld is false because the block is freshly allocated and holds no earlier
                // structure.
                Marshal.StructureToPtr(docInfo, pDocInfo, false);
                try
                {
                    if (StartDocPrinter(hPrinter, 1, pDocInfo))
                    {
                        // Each End call runs only if its matching Start succeeded, which keeps
                        // page and document calls balanced.
                        if (StartPagePrinter(hPrinter))
                        {
                            result = WritePrinter(hPrinter, bytes, bytes.Length, out dwWritten);
                            EndPagePrinter(hPrinter);
                        }
                        EndDocPrinter(hPrinter);
                    }
                }
                finally
                {
                    // DestroyStructure frees the ANSI strings that StructureToPtr allocated, and
                    // FreeHGlobal then frees the block itself.
                    Marshal.DestroyStructure(pDocInfo, typeof(DocInfo1));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pDocInfo);
            }
            ClosePrinter(hPrinter);
            return result;
        }
        else
        {
            Debug.LogError("Failed to open printer.");
            return false;
        }
    }
}
