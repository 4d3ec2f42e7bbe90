/*
 * Prints web content through one print formatter and draws a bold title at the top of each page's
 * header. The constructor sets the header height and registers the formatter starting at page 0.
 * The setters only replace fields: a new title changes later header drawing, but a new formatter
 * is not added.
 */
using System;
using CoreGraphics;
using UIKit;
using Foundation;

namespace EltaTo.iOS.WebControllers
{
    public class WebPrintRenderer : UIPrintPageRenderer
    {

        // Margins are in 1/72 inch
        const int HEADER_FOOTER_TEXT_HEIGHT = 10;
        /// <summary>
        /// Pads the header above and below its text; not read by the drawing code.
        /// </summary>
        const int HEADER_FOOTER_MARGIN_PADDING = 5;
        static readonly UIFont TITLE_FONT = UIFont.BoldSystemFontOfSize(16);

        NSString title;
        UIPrintFormatter printFormatter;
        nint pageCount;

        public NSString Title
        {
            set { title = value; }
        }

        public UIPrintFormatter PrintFormatter
        {
            set { printFormatter = value; }
        }

        public nint PageCount
        {
            set { pageCount = value; }
        }

        public WebPrintRenderer(string title, UIPrintFormatter printFormatter)
        {
            this.title = (NSString)title;
            this.printFormatter = printFormatter;
            // The header height is 10 + 2 × 5 = 20 points, which pads the 10-point text strip.
            HeaderHeight = HEADER_FOOTER_TEXT_HEIGHT + 2 * HEADER_FOOTER_MARGIN_PADDING;
            AddPrintFormatter(printFormatter, 0);
        }


        /// <summary>
        /// Runs for every page whatever its index; with a null title, the header is left blank.
        /// </summary>
        public override void DrawHeaderForPage(nint index, CGRect headerRect)
        {
            if (title != null)
            {


                UIColor.Black.SetStroke();

                CGRect headerLine = new CGRect(headerRect.X, headerRect.Y, headerRect.Width, HEADER_FOOTER_TEXT_HEIGHT);

                title.DrawString(headerLine, TITLE_FONT);
            }
        }
    }
}
