/*
 * Holds the content of one help entry: a title, plain or flow-document text, an optional link with
 * its caption and an image path, plus an image margin and width that start at 10,10,10,0 and 48
 * unless set. LinkVisible is not stored; it is worked out from Link each time it is read.
 */
using System;
using System.Windows;
using System.Windows.Documents;

namespace Dalsara.plus4revitDock18.Models.Help
{
    public class HelpItem
    {
        public Thickness ImageMargin
        {
            get
            {
                return imageMargin;
            }

            set
            {
                imageMargin = value;
            }
        }

        public double ImageWidth
        {
            get
            {
                return imageWidth;
            }

            set
            {
                imageWidth = value;
            }
        }

        Thickness imageMargin = new Thickness(10, 10, 10, 0);
        double imageWidth = 48;

        public string Title { get; set; }
        public string Text { get; set; }
        public FlowDocument FlowDocumentText { get; set; }
        public Uri Link { get; set; }
        public string LinkText { get; set; }
        public string ImageSource { get; set; }
        public bool IsGettingStartedHelpItem { get; set; }

        public bool LinkVisible
        {
            get
            {
                return this.Link != null;
            }
        }

        public HelpItem()
        {

        }
        /// <summary>
        /// Sets only these five members, so FlowDocumentText stays null and
        /// IsGettingStartedHelpItem stays false.
        /// </summary>
        public HelpItem(string title, string text, Uri link, string linkText, string imageSource)
        {
            Title = title;
            Text = text;
            Link = link;
            LinkText = linkText;
            ImageSource = imageSource;
        }
    }
}
