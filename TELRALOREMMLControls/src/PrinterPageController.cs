using System;
using System.Drawing;
using System.Drawing.Printing;

namespace TELRALOR.EMML.Controls
{
    /// <summary>
    /// Prints through the standard print controller and hands each page a printer graphics set up
    /// as on .NET: units of 1/100 inch, a fresh transform, and the origin at the margins when
    /// OriginAtMargins is set. Mono gives every page the same graphics (a page's transform stays
    /// for the next), ignores OriginAtMargins, and draws text at 1/72 inch per unit in its
    /// default unit while lines land right; in points scaled by 0.72 text and lines both land right.
    /// </summary>
    internal class PrinterPageController : PrintController
    {
        private static readonly bool Mono = Type.GetType("Mono.Runtime") != null;
        private readonly PrintController _printer = new StandardPrintController();

        public override void OnStartPrint(PrintDocument document, PrintEventArgs e)
        {
            _printer.OnStartPrint(document, e);
        }

        public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
        {
            Graphics g = _printer.OnStartPage(document, e);
            if (Mono)
            {
                g.ResetTransform();
                g.ResetClip();
                g.PageUnit = GraphicsUnit.Point;
                g.ScaleTransform(0.72f, 0.72f);
                if (document.OriginAtMargins)
                    g.TranslateTransform(e.MarginBounds.Left, e.MarginBounds.Top);
            }
            return g;
        }

        public override void OnEndPage(PrintDocument document, PrintPageEventArgs e)
        {
            _printer.OnEndPage(document, e);
        }

        /// <summary>
        /// Mono sends the job to CUPS with the "landscape" option although its pages are already
        /// turned, and CUPS turns every page after the first once more; the job goes without it.
        /// </summary>
        public override void OnEndPrint(PrintDocument document, PrintEventArgs e)
        {
            bool landscape = document.DefaultPageSettings.Landscape;
            if (Mono)
                document.DefaultPageSettings.Landscape = false;
            try
            {
                _printer.OnEndPrint(document, e);
            }
            finally
            {
                document.DefaultPageSettings.Landscape = landscape;
            }
        }
    }
}
