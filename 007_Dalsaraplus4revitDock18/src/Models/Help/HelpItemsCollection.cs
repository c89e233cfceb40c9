/*
 * Builds the list of help entries the dock shows, picking one hard-coded set by the theme's
 * "Vendor" value. HelpCollection builds its list on the first read through
 * InitializeDefaultHelpItems, which reads the vendor key from ThemeManager and hands off to one of
 * five static builders. Each builder creates new HelpItem objects with a title, a markup Text
 * string, an optional WPF FlowDocument whose hyperlinks run AppCommands commands, an optional Link
 * and an image path. Every builder wraps its work in a try block that swallows exceptions and
 * returns the entries added so far. The only state is the cached list held by each instance; the
 * builders are static and share nothing.
 */
using Ac.Mui;
using Localization = Ac.Mui.Localization;
using Dalsara.plus4revitDock18.Views.Themes;
using Dalsara.plus4revitDock18.Views.WPF;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace Dalsara.plus4revitDock18.Models.Help
{
    /// <summary>
    /// Holds one help list per instance and builds it lazily, so creating an instance does no theme
    /// lookup and builds no WPF objects until HelpCollection is first read.
    /// </summary>
    public class HelpItemsCollection
    {
        /// <summary>
        /// Starts as an empty list rather than null, so the Count check in the getter works on the
        /// first read and triggers the build.
        /// </summary>
        private List<HelpItem> _helpCollection = new List<HelpItem>();

        /// <summary>
        /// The getter treats an empty list as "not built yet", and the setter stores whatever list
        /// it is given.
        /// </summary>
        public List<HelpItem> HelpCollection
        {
            get
            {
                // Emptiness, not a flag, decides whether to build. If the chosen builder returns
                // an empty list, for example because its first entry threw, every later read calls
                // InitializeDefaultHelpItems again and rebuilds the whole set.
                if (_helpCollection.Count == 0)
                {
                    // Replaces the stored list, so an empty list passed through the setter is also
                    // thrown away on the next read.
                    _helpCollection = InitializeDefaultHelpItems();
                }
                return _helpCollection;
            }
            set
            {
                // The list reference is kept as given, so later changes the caller makes to that
                // list show up through the getter.
                _helpCollection = value;
            }
        }

        /// <summary>
        /// Does nothing, because building is left to the first HelpCollection read.
        /// </summary>
        public HelpItemsCollection() { }

        /// <summary>
        /// Reads the vendor on every call and returns a new list each time. Calling this directly
        /// neither fills nor uses any instance's cached list.
        /// </summary>
        public static List<HelpItem> InitializeDefaultHelpItems()
        {
            // The vendor key comes from the active theme, so a theme change only alters the result
            // of calls made after it. The switch below compares this raw string.
            var vendor = ThemeManager.GetValue("Vendor");
            // A null, empty or whitespace-only vendor falls back to ZALTEZA, which is the same result
            // an unrecognized value gets below.
            if (string.IsNullOrWhiteSpace(vendor))
                vendor = "ZALTEZA";
            // Matching is exact and case-sensitive. For example, "zalteza" or " ITX" with a leading
            // space reaches the default branch and gets the ZALTEZA set.
            switch (vendor)
            {
                // Each case returns straight away from a builder that creates a new list, so no
                // two calls share HelpItem or WPF objects.
                case "ITX": return InitializeITXHelpItems();
                case "SYMEZA": return InitializeSYMEZAHelItems();
                case "ZALTEZA": return InitializeZALTEZAHelItems();
                case "DALSARA": return InitializeDALSARAHelItems();
                case "SELRABEX": return InitializeSELRABEXHelItems();
                // Unknown vendor keys get the ZALTEZA set. A new vendor needs both a case here and its
                // own builder, or it silently shows ZALTEZA entries.
                default: return InitializeZALTEZAHelItems();
            }
        }

        /// <summary>
        /// The ZALTEZA set holds four entries in display order: getting started, tool usage, support
        /// and social media. List order is the order the entries are added.
        /// </summary>
        public static List<HelpItem> InitializeZALTEZAHelItems()
        {
            // A new list on every call. The Paragraph, Hyperlink and Image objects made below are
            // WPF objects tied to the thread that creates them, so the list belongs to the calling
            // thread.
            var itemsCollection = new List<HelpItem>();
            // Any exception stops the build, and the empty catch returns the entries added before
            // it. For example, if GetGettingStartedLink gives a string that is not an absolute
            // URI, the Uri constructor throws before the first Add, the method returns an empty
            // list, and HelpCollection rebuilds on every read.
            try
            {
                // The getting-started entry carries its heading twice: as the plain Text string
                // and as a bold first block in FlowDocumentText.
                var helpItem1 = new HelpItem();

                helpItem1.Title = "Get Started";
                helpItem1.Text = "How to use TOOLS 4 BIM Dock";
                // The FlowDocument constructor takes this heading as its first block, and later
                // Blocks.Add calls append after it, so the heading stays on top.
                var paragraph1 = new Paragraph();
                paragraph1.Inlines.Add(new Bold(new Run("How to use TOOLS 4 BIM Dock")));
                helpItem1.FlowDocumentText = new FlowDocument(paragraph1);

                var paragraph2 = new Paragraph();
                paragraph2.Inlines.Add(new Run("Follow a few simple step-by-step instructions to ensure proper Dock installation and usage."));
                helpItem1.FlowDocumentText.Blocks.Add(paragraph2);
                // Uri(string) throws on null and on strings that are not absolute URIs, and the
                // catch below turns that into a list with no entries.
                helpItem1.Link = new Uri(ThemeManager.GetGettingStartedLink());

                // An empty LinkText, while Link is set, is the same pairing the SYMEZA and
                // SELRABEX getting-started entries use.
                helpItem1.LinkText = string.Empty;
                // Entry images are given as component resource path strings. The inline Images
                // below use full pack URIs instead.
                helpItem1.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/Start48x48.png";

                itemsCollection.Add(helpItem1);

                // This entry has no Link, so FlowDocumentText is its only body.
                var helpItem2 = new HelpItem();

                helpItem2.Title = "How to use PELRELIA Tools";
                helpItem2.Text = "How to use a Tool";
                var paragraph3 = new Paragraph();
                paragraph3.Inlines.Add(new Bold(new Run("How to use a Tool")));
                helpItem2.FlowDocumentText = new FlowDocument(paragraph3);

                var paragraph4 = new Paragraph();
                // Adjacent inlines are joined with no separator, so the spaces live inside the
                // Runs: "Every product has " + "e-Help" + " with video…" reads as one sentence
                // with the middle word bold.
                paragraph4.Inlines.Add(new Run("Every product has "));
                paragraph4.Inlines.Add(new Bold(new Run("e-Help")));
                paragraph4.Inlines.Add(new Run(" with video tutorials, technical documentation, and more."));
                helpItem2.FlowDocumentText.Blocks.Add(paragraph4);

                var paragraph5 = new Paragraph();

                paragraph5.Inlines.Add(new Run("Press F1 or click the "));

                // Adding a UIElement to an InlineCollection wraps it in an InlineUIContainer, so
                // the icon flows inside the sentence. At 14 by 14 it sits on a normal text line.
                var image = new System.Windows.Controls.Image();
                image.Width = 14;
                image.Height = 14;
                // The full pack URI is absolute, so RelativeOrAbsolute accepts it as is.
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/IconInfo14X14.png", UriKind.RelativeOrAbsolute));
                paragraph5.Inlines.Add(image);

                paragraph5.Inlines.Add(new Run(" button on the product menu in the Tools dialog."));
                helpItem2.FlowDocumentText.Blocks.Add(paragraph5);

                var paragraph6 = new Paragraph();
                paragraph6.Inlines.Add(new Run("Please follow the instructions to start using the software properly."));
                helpItem2.FlowDocumentText.Blocks.Add(paragraph6);

                // Link is set to null here rather than left unset, as in every entry of this file
                // that has no Link.
                helpItem2.Link = null;
                helpItem2.LinkText = string.Empty;
                helpItem2.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/eHelpZALTEZA.png";

                itemsCollection.Add(helpItem2);

                // The local names skip numbers (helpItem3, then helpItem5), so the names don't
                // match list position: this is the third entry and helpItem5 the fourth.
                var helpItem3 = new HelpItem();

                helpItem3.Title = Localization.GetString("labelSupprot", "Support");
                // Text holds the support message as an HTML-like markup string, while
                // FlowDocumentText below is built from separate strings. Editing one does not
                // change the other, and they can drift apart.
                helpItem3.Text = "We strive to respond thoughtfully to the needs of every client.<br /><br />Contact us: <a rel=\"nofollow\" href=\"mailto:support@vendor-a.example\">support@vendor-a.example</a><br /><br />Please explain the problem/question in detail.";

                // Starts with an empty document, so every paragraph, the first included, is added
                // through Blocks.Add in display order.
                helpItem3.FlowDocumentText = new FlowDocument();

                var paragraph7 = new Paragraph();
                paragraph7.Inlines.Add(new Run("We strive to respond thoughtfully to the needs of every client."));
                helpItem3.FlowDocumentText.Blocks.Add(paragraph7);

                var paragraph8 = new Paragraph();

                var hyperlink1 = new Hyperlink();
                // InlineCollection.Add(string) wraps the text in a Run, so the address shows as
                // the link's clickable text.
                hyperlink1.Inlines.Add("support@vendor-a.example");
                // This mail link runs SupportMailWithLicenses rather than OpenLink, with the
                // mailto URI as the command parameter. The DALSARA set uses OpenLink for its mail
                // link instead.
                hyperlink1.Command = AppCommands.SupportMailWithLicenses;
                // The parameter is a plain string, not a Uri, and NavigateUri stays unset, so
                // clicking does nothing beyond running the command with this string.
                hyperlink1.CommandParameter = "mailto:support@vendor-a.example";
                paragraph8.Inlines.Add(hyperlink1);

                helpItem3.FlowDocumentText.Blocks.Add(paragraph8);

                var paragraph9 = new Paragraph();
                paragraph9.Inlines.Add(new Run("Please explain the problem/question in detail."));
                helpItem3.FlowDocumentText.Blocks.Add(paragraph9);

                helpItem3.Link = null;
                helpItem3.LinkText = "";
                helpItem3.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/SupportZALTEZA.png";

                itemsCollection.Add(helpItem3);

                // Fourth and last entry of this set.
                var helpItem5 = new HelpItem();
                helpItem5.Title = Localization.GetString("labelSocialMedia", "Social Media");
                // The markup in Text lists the same four networks as the icon row below, but that
                // row is built by hand and does not read this string.
                helpItem5.Text = "<strong>Join PELRELIA TOOLS4BIM Community</strong><br /><br />Connect with us to find out the latest news, ask questions and get feedback from the community.<br /><br /><a rel=\"nofollow\" href=\"https://www.youtube.com/user/VendorAChannel\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/youtube.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://www.facebook.com/VendorAPage\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/facebook.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://www.linkedin.com/company/vendor-a\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/linedin.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://twitter.com/vendor_a\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/twitter.png\" Width=\"28\" Height=\"28\"/></a>";

                helpItem5.FlowDocumentText = new FlowDocument();

                var paragraph11 = new Paragraph();
                paragraph11.Inlines.Add(new Bold(new Run("Join PELRELIA TOOLS4BIM Community")));
                helpItem5.FlowDocumentText.Blocks.Add(paragraph11);

                var paragraph12 = new Paragraph();
                paragraph12.Inlines.Add(new Run("Join us to find out the latest news, ask questions and get feedback from the community."));
                helpItem5.FlowDocumentText.Blocks.Add(paragraph12);

                // One paragraph holds the four icon links side by side on a single line.
                var paragraph13 = new Paragraph();

                // The first icon has no margin and each later icon has a 5-unit left margin, so
                // the four icons take 4 × 28 + 3 × 5 = 127 units across.
                var image1 = new System.Windows.Controls.Image();
                image1.Width = 28;
                image1.Height = 28;
                // Each link gets its own Image, because a WPF element can have only one parent and
                // cannot sit in two hyperlinks.
                image1.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/youtube.png", UriKind.RelativeOrAbsolute));

                // The Hyperlink wraps the Image, so the icon itself is the click target, and the
                // click runs OpenLink with the address string as parameter.
                var youtubeLink = new Hyperlink();
                youtubeLink.Inlines.Add(image1);
                youtubeLink.Command = AppCommands.OpenLink;
                youtubeLink.CommandParameter = "https://www.youtube.com/user/VendorAChannel";
                paragraph13.Inlines.Add(youtubeLink);

                var image2 = new System.Windows.Controls.Image();
                image2.Width = 28;
                image2.Height = 28;
                // The left margin spaces this icon from the one before it. Moving an icon to the
                // front of the row means moving this margin to the icon that takes its place.
                image2.Margin = new Thickness(5, 0, 0, 0);
                image2.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/facebook.png", UriKind.RelativeOrAbsolute));

                var facebookLink = new Hyperlink();
                facebookLink.Inlines.Add(image2);
                facebookLink.Command = AppCommands.OpenLink;
                facebookLink.CommandParameter = "https://www.facebook.com/VendorAPage";
                paragraph13.Inlines.Add(facebookLink);

                var image3 = new System.Windows.Controls.Image();
                image3.Width = 28;
                image3.Height = 28;
                image3.Margin = new Thickness(5, 0, 0, 0);
                image3.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/linedin.png", UriKind.RelativeOrAbsolute));

                var linkedinLink = new Hyperlink();
                linkedinLink.Inlines.Add(image3);
                linkedinLink.Command = AppCommands.OpenLink;
                linkedinLink.CommandParameter = "https://www.linkedin.com/company/vendor-a";
                paragraph13.Inlines.Add(linkedinLink);

                var image4 = new System.Windows.Controls.Image();
                image4.Width = 28;
                image4.Height = 28;
                image4.Margin = new Thickness(5, 0, 0, 0);
                image4.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/twitter.png", UriKind.RelativeOrAbsolute));

                var twitterLink = new Hyperlink();
                twitterLink.Inlines.Add(image4);
                twitterLink.Command = AppCommands.OpenLink;
                twitterLink.CommandParameter = "https://twitter.com/vendor_a";
                paragraph13.Inlines.Add(twitterLink);

                // The row is added last, so it shows under the heading and the description.
                helpItem5.FlowDocumentText.Blocks.Add(paragraph13);

                helpItem5.Link = null;
                helpItem5.LinkText = "";
                // The entry image is a different file from the 28-pixel icons inside the document.
                helpItem5.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/social_media.png";

                // Reached only if every earlier step succeeded, so a full list holds four entries.
                itemsCollection.Add(helpItem5);
            }
            catch
            {
            }
            // The list may be shorter than four if the try block stopped early.
            return itemsCollection;
        }

        /// <summary>
        /// The DALSARA set holds three entries with German text. The getting-started entry has no
        /// FlowDocumentText, so Text and Link carry its content.
        /// </summary>
        public static List<HelpItem> InitializeDALSARAHelItems()
        {
            // A new list per call.
            var itemsCollection = new List<HelpItem>();
            // A swallowed exception truncates the list at the failing item, as in the ZALTEZA builder.
            try
            {
                // With no FlowDocumentText, Text and Link are this entry's only content.
                var helpItem1 = new HelpItem();

                helpItem1.Title = "Erste Schritte";
                helpItem1.Text = "Mit ein paar einfachen Schritten schnell zu den Mehrwerten des Dock.";

                // As in the ZALTEZA set, the link comes from the theme, and a bad value throws
                // before this entry is added, leaving an empty list.
                helpItem1.Link = new Uri(ThemeManager.GetGettingStartedLink());

                helpItem1.LinkText = string.Empty;
                helpItem1.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/Start48x48.png";

                itemsCollection.Add(helpItem1);

                // Second entry of this set, despite the local name.
                var helpItem3 = new HelpItem();

                helpItem3.Title = Localization.GetString("labelSupprot", "Support");
                helpItem3.Text = "Wir versuchen immer, auf die Belange unserer Kunden einzugehen.<br /><br /><a rel=\"nofollow\" href=\"mailto:team@vendor-b.example\">team@vendor-b.example</a><br /><br />Bitte beschreibt eure Fragen/Probleme detailliert.";

                helpItem3.FlowDocumentText = new FlowDocument();

                var paragraph7 = new Paragraph();
                paragraph7.Inlines.Add(new Run("Wir versuchen immer, auf die Belange unserer Kunden einzugehen."));
                helpItem3.FlowDocumentText.Blocks.Add(paragraph7);

                var paragraph8 = new Paragraph();

                var hyperlink1 = new Hyperlink();
                hyperlink1.Inlines.Add("team@vendor-b.example");
                // The mail link here runs OpenLink with the mailto string, which differs from the
                // ZALTEZA and SELRABEX support entries.
                hyperlink1.Command = AppCommands.OpenLink;
                hyperlink1.CommandParameter = "mailto:team@vendor-b.example";
                paragraph8.Inlines.Add(hyperlink1);

                helpItem3.FlowDocumentText.Blocks.Add(paragraph8);

                var paragraph9 = new Paragraph();
                paragraph9.Inlines.Add(new Run("Bitte beschreibt eure Fragen/Probleme detailliert."));
                helpItem3.FlowDocumentText.Blocks.Add(paragraph9);

                helpItem3.Link = null;
                helpItem3.LinkText = "";
                // The image is the same telefoon.png that the ITX phone entry uses.
                helpItem3.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/telefoon.png";

                itemsCollection.Add(helpItem3);

                // Third and last entry of this set.
                var helpItem5 = new HelpItem();
                helpItem5.Title = Localization.GetString("labelSocialMedia", "Social Media");
                // Text is empty, so FlowDocumentText is this entry's only body.
                helpItem5.Text = "";

                helpItem5.FlowDocumentText = new FlowDocument();

                var paragraph11 = new Paragraph();
                paragraph11.Inlines.Add(new Bold(new Run("Tretet der Dalsara plus4revit Community bei!")));
                helpItem5.FlowDocumentText.Blocks.Add(paragraph11);

                var paragraph12 = new Paragraph();
                paragraph12.Inlines.Add(new Run("Folgt uns und erhaltet die neuesten Nachrichten, Tipps & Tricks, stellt eure Fragen und erhaltet Antworten aus der Community."));
                helpItem5.FlowDocumentText.Blocks.Add(paragraph12);

                // Facebook comes first here, then YouTube. The margin goes with image2 because it
                // is the second icon, so the row spans 2 × 28 + 5 = 61 units.
                var paragraph13 = new Paragraph();

                var image3 = new System.Windows.Controls.Image();
                image3.Width = 28;
                image3.Height = 28;
                image3.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/facebook.png", UriKind.RelativeOrAbsolute));

                var facebookLink = new Hyperlink();
                facebookLink.Inlines.Add(image3);
                facebookLink.Command = AppCommands.OpenLink;
                facebookLink.CommandParameter = "https://www.facebook.com/VendorBPage";
                paragraph13.Inlines.Add(facebookLink);

                var image2 = new System.Windows.Controls.Image();
                image2.Width = 28;
                image2.Height = 28;
                image2.Margin = new Thickness(5, 0, 0, 0);
                image2.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/youtube.png", UriKind.RelativeOrAbsolute));

                var youtubeLink = new Hyperlink();
                youtubeLink.Inlines.Add(image2);
                youtubeLink.Command = AppCommands.OpenLink;
                youtubeLink.CommandParameter = "https://www.youtube.com/user/VendorBChannel";
                paragraph13.Inlines.Add(youtubeLink);

                helpItem5.FlowDocumentText.Blocks.Add(paragraph13);

                helpItem5.Link = null;
                helpItem5.LinkText = "";
                helpItem5.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/social_media_dalsara.png";

                itemsCollection.Add(helpItem5);
            }
            catch
            {
            }
            // Holds up to three entries, or fewer if a step threw.
            return itemsCollection;
        }

        /// <summary>
        /// Builds the ITX set of seven entries in Dutch and English. Only the second and sixth
        /// entries have FlowDocumentText; the rest rely on Text, Link and LinkText.
        /// </summary>
        public static List<HelpItem> InitializeITXHelpItems()
        {
            // A new list per call.
            var itemsCollection = new List<HelpItem>();
            // A swallowed exception truncates the list at the failing item, as in the ZALTEZA builder.
            try
            {
                // Text and a fixed Link make up this entry; it sets no FlowDocumentText.
                var helpItem1 = new HelpItem();

                helpItem1.Title = "Get Started";
                helpItem1.Text = "How to use TOOLS 4 BIM Dock.";

                // This is a fixed http link. Unlike the ZALTEZA, DALSARA and SELRABEX sets, it is not read
                // from the theme.
                helpItem1.Link = new Uri("http://www.vendor-c.example");

                helpItem1.LinkText = string.Empty;
                helpItem1.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/Start48x48.png";

                itemsCollection.Add(helpItem1);

                var helpItem2 = new HelpItem();

                // Title and Text are the same string.
                helpItem2.Title = "Hoe kunt u TOOLS 4 BIM tools gebruiken?";
                helpItem2.Text = "Hoe kunt u TOOLS 4 BIM tools gebruiken?";

                var paragraph4 = new Paragraph();
                paragraph4.Inlines.Add(new Run("Elk product heeft "));
                paragraph4.Inlines.Add(new Bold(new Run("e-learning")));
                paragraph4.Inlines.Add(new Run(" met video’s, technische documentatie etc."));
                // This document starts directly with the e-learning paragraph; there is no bold
                // heading block before it as in the ZALTEZA set.
                helpItem2.FlowDocumentText = new FlowDocument(paragraph4);

                // The second paragraph repeats the ZALTEZA pattern: text, a 14 by 14 inline icon,
                // then more text, with the spacing kept inside the Runs.
                var paragraph5 = new Paragraph();

                paragraph5.Inlines.Add(new Run("Druk op F1 of klik op het "));

                var image = new System.Windows.Controls.Image();
                image.Width = 14;
                image.Height = 14;
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/IconInfo14X14.png", UriKind.RelativeOrAbsolute));
                paragraph5.Inlines.Add(image);

                paragraph5.Inlines.Add(new Run(" in het productmenu."));
                helpItem2.FlowDocumentText.Blocks.Add(paragraph5);

                // With Link null, this entry's content lives only in the FlowDocument.
                helpItem2.Link = null;
                helpItem2.LinkText = string.Empty;
                helpItem2.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/eHelpBlack48x48.png";

                itemsCollection.Add(helpItem2);

                var helpItem3 = new HelpItem();

                // The QuickSupport, KlantenPortal and FAQ entries are the only ones in this file
                // that pair a Link with a non-empty LinkText.
                helpItem3.Title = "QuickSupport";
                helpItem3.Text = "Met QuickSupport kunnen wij met u meekijken op uw scherm. Start deze tool als een supportmedewerker hierom vraagt.";
                // The Uri points to a file download and is only stored here. Whatever opens it is
                // outside this class.
                helpItem3.Link = new Uri("http://www.vendor-c.example/downloads/QuickSupport.exe");
                helpItem3.LinkText = "starten";
                helpItem3.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/QuickSupport.png";

                itemsCollection.Add(helpItem3);

                var helpItem4 = new HelpItem();

                helpItem4.Title = "KlantenPortal";
                helpItem4.Text = "Via ons klantenportal kunt u een overzicht van uw support-historie inzien en een nieuwe supportcall toevoegen.";
                helpItem4.Link = new Uri("http://portal.vendor-c.example");
                helpItem4.LinkText = "inloggen";
                helpItem4.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/website.png";

                itemsCollection.Add(helpItem4);

                var helpItem5 = new HelpItem();

                helpItem5.Title = "SupportPhone";
                // The "\n" inside Text forces a line break before the phone sentence.
                helpItem5.Text = "Naast het klantenportal kunt u ook via onze telefonische supportdesk uw vragen stellen.\nBel 000 – 000 00 00.";

                // The phone entry has no Link and no FlowDocumentText, so Text is its whole body.
                helpItem5.Link = null;
                helpItem5.LinkText = string.Empty;
                helpItem5.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/telefoon.png";

                itemsCollection.Add(helpItem5);

                // Sixth entry, placed before the FAQ entry.
                var helpItem6 = new HelpItem();
                helpItem6.Title = Localization.GetString("labelSocialMedia", "Social Media");
                helpItem6.Text = "<strong>Join IXVIRA Community</strong><br /><br />Connect with us to find out the latest news, ask questions and get feedback from the community.<br /><br /><a rel=\"nofollow\" href=\"https://www.youtube.com/user/VendorAChannel\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/youtube.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://www.facebook.com/VendorAPage\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/facebook.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://www.linkedin.com/company/vendor-a\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/linedin.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://twitter.com/vendor_a\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/twitter.png\" Width=\"28\" Height=\"28\"/></a>";

                // Only a heading paragraph precedes the icon row here; there is no description
                // paragraph as in the ZALTEZA social entry.
                helpItem6.FlowDocumentText = new FlowDocument();

                var paragraph11 = new Paragraph();
                paragraph11.Inlines.Add(new Bold(new Run("Join IXVIRA Community")));
                helpItem6.FlowDocumentText.Blocks.Add(paragraph11);

                // The icon row has four links in the same order and spacing as the ZALTEZA row: 4
                // × 28 + 3 × 5 = 127 units.
                var paragraph13 = new Paragraph();

                var image1 = new System.Windows.Controls.Image();
                image1.Width = 28;
                image1.Height = 28;
                image1.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/youtube.png", UriKind.RelativeOrAbsolute));

                var youtubeLink = new Hyperlink();
                youtubeLink.Inlines.Add(image1);
                youtubeLink.Command = AppCommands.OpenLink;
                // The command parameters in this row are separate literals. Changing them does not
                // update the markup string in Text.
                youtubeLink.CommandParameter = "https://www.youtube.com/user/VendorCChannel";
                paragraph13.Inlines.Add(youtubeLink);

                var image2 = new System.Windows.Controls.Image();
                image2.Width = 28;
                image2.Height = 28;
                image2.Margin = new Thickness(5, 0, 0, 0);
                image2.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/facebook.png", UriKind.RelativeOrAbsolute));

                var facebookLink = new Hyperlink();
                facebookLink.Inlines.Add(image2);
                facebookLink.Command = AppCommands.OpenLink;
                facebookLink.CommandParameter = "https://www.facebook.com/VendorCPage";
                paragraph13.Inlines.Add(facebookLink);

                var image3 = new System.Windows.Controls.Image();
                image3.Width = 28;
                image3.Height = 28;
                image3.Margin = new Thickness(5, 0, 0, 0);
                image3.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/linedin.png", UriKind.RelativeOrAbsolute));

                var linkedinLink = new Hyperlink();
                linkedinLink.Inlines.Add(image3);
                linkedinLink.Command = AppCommands.OpenLink;
                linkedinLink.CommandParameter = "https://www.linkedin.com/company/vendor-c";
                paragraph13.Inlines.Add(linkedinLink);

                var image4 = new System.Windows.Controls.Image();
                image4.Width = 28;
                image4.Height = 28;
                image4.Margin = new Thickness(5, 0, 0, 0);
                image4.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/twitter.png", UriKind.RelativeOrAbsolute));

                var twitterLink = new Hyperlink();
                twitterLink.Inlines.Add(image4);
                twitterLink.Command = AppCommands.OpenLink;
                twitterLink.CommandParameter = "https://twitter.com/vendor_c";
                paragraph13.Inlines.Add(twitterLink);

                helpItem6.FlowDocumentText.Blocks.Add(paragraph13);

                helpItem6.Link = null;
                helpItem6.LinkText = "";
                helpItem6.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/social_media.png";

                itemsCollection.Add(helpItem6);

                // Seventh and last entry, so a list shorter than seven means an earlier step
                // threw.
                var helpItem7 = new HelpItem();

                helpItem7.Title = "Meest gestelde vragen";
                helpItem7.Text = "Klik op de FAQ voor onze meest gestelde vragen.";
                helpItem7.Link = new Uri("http://www.vendor-c.example/supportdesk/faq/");
                helpItem7.LinkText = "FAQ";
                helpItem7.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/iconfaq48x48.png";

                itemsCollection.Add(helpItem7);
            }
            catch
            {
            }
            // Holds up to seven entries in the order they were added.
            return itemsCollection;
        }

        /// <summary>
        /// The SYMEZA set holds four entries in Polish and has no social media entry. The
        /// getting-started, activation and support entries set no FlowDocumentText, so they rely on
        /// Text and Link. Their Text values embed an anchor to the same address as Link.
        /// </summary>
        public static List<HelpItem> InitializeSYMEZAHelItems()
        {
            // A new list per call.
            var itemsCollection = new List<HelpItem>();
            // A swallowed exception truncates the list at the failing item, as in the ZALTEZA builder.
            try
            {
                // The title goes through Localization with the key labelGetStarted, unlike the
                // fixed titles of the other getting-started entries.
                var helpItem1 = new HelpItem();
                helpItem1.Title = Localization.GetString("labelGetStarted", "Get Started");
                helpItem1.Text = "Pierwsze kroki z SYMEZA Tools4Revit. Poznaj aplikacje i jej mozliwosci. <a rel=\"nofollow\" href=\"http://www.vendor-d.example/start\">Kliknij tutaj>>></a>";
                helpItem1.Link = new Uri("http://www.vendor-d.example/start");
                helpItem1.LinkText = string.Empty;
                // The image path points to the Resources folder, not Resources/Help.
                helpItem1.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Start78x77.png";
                // Only this builder sets ImageMargin and ImageWidth; every other entry in the file
                // keeps the HelpItem defaults.
                helpItem1.ImageMargin = new Thickness(0);
                helpItem1.ImageWidth = 68;
                itemsCollection.Add(helpItem1);

                // Second entry, built the same way as the ITX e-help entry: no heading block, one
                // text paragraph, then the paragraph with the inline icon.
                var helpItem2 = new HelpItem();

                helpItem2.Title = "Jak używać Tools4Revit";
                helpItem2.Text = "Jak używać aplikacje";

                var paragraph4 = new Paragraph();
                paragraph4.Inlines.Add(new Run("Każdy produkt posiada "));
                paragraph4.Inlines.Add(new Bold(new Run("e-help")));
                paragraph4.Inlines.Add(new Run(" z plikami wideo, dokumentacją techniczną i więcej..."));
                helpItem2.FlowDocumentText = new FlowDocument(paragraph4);

                var paragraph5 = new Paragraph();

                paragraph5.Inlines.Add(new Run("Wybierz F1 albo kliknij na znaku "));

                var image = new System.Windows.Controls.Image();
                image.Width = 14;
                image.Height = 14;
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/IconInfo14X14.png", UriKind.RelativeOrAbsolute));
                paragraph5.Inlines.Add(image);

                paragraph5.Inlines.Add(new Run(" w menu produktu w zakładce \"Tools\""));
                helpItem2.FlowDocumentText.Blocks.Add(paragraph5);

                // Link is null, so the FlowDocument carries the content.
                helpItem2.Link = null;
                helpItem2.LinkText = string.Empty;
                // The image is eHelpZALTEZA.png, the one the ZALTEZA e-help entry uses.
                helpItem2.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/eHelpZALTEZA.png";

                itemsCollection.Add(helpItem2);


                // The third entry repeats the getting-started layout: the same image, zero margin
                // and width 68, with a different Text and Link.
                var helpItem3 = new HelpItem();
                helpItem3.Title = Localization.GetString("labelActivation", "Activation");
                helpItem3.Text = "Dowiedz się jak aktywować pakiet narzędzi SYMEZA Tools4Revit. <a rel=\"nofollow\" href=\"http://www.vendor-d.example/activation\">Kliknij tutaj>>></a>";
                helpItem3.Link = new Uri("http://www.vendor-d.example/activation");
                helpItem3.LinkText = string.Empty;
                helpItem3.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Start78x77.png";
                helpItem3.ImageMargin = new Thickness(0);
                helpItem3.ImageWidth = 68;
                itemsCollection.Add(helpItem3);

                // The last entry keeps its mail address only inside the Text markup; it has no
                // Link and no FlowDocument hyperlink.
                var helpItem4 = new HelpItem();
                helpItem4.Title = Localization.GetString("labelSupprot", "Support");
                helpItem4.Text = "W wypadku pytań technicznych prosimy o kontakt pod adresem e-mail: <a rel=\"nofollow\" href=\"mailto:support@vendor-d.example\">support@vendor-d.example</a> lub pod telefonem: 000 000 000";
                helpItem4.Link = null;
                helpItem4.LinkText = string.Empty;
                helpItem4.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/SupportZALTEZA.png";
                itemsCollection.Add(helpItem4);
            }
            catch
            {
            }
            // Holds up to four entries, or fewer if a step threw.
            return itemsCollection;
        }

        /// <summary>
        /// The SELRABEX set holds three entries in Russian: getting started, support and social media.
        /// Its support link uses SupportMailWithLicenses like the ZALTEZA set. Its social row has only
        /// YouTube and Facebook.
        /// </summary>
        public static List<HelpItem> InitializeSELRABEXHelItems()
        {
            // A new list per call.
            var itemsCollection = new List<HelpItem>();
            // A swallowed exception truncates the list at the failing item, as in the ZALTEZA builder.
            try
            {
                // Built like the ZALTEZA getting-started entry: a bold heading block, one
                // description block and a Link taken from the theme.
                var helpItem1 = new HelpItem();

                helpItem1.Title = "Начало работы";
                helpItem1.Text = "Как работать с инструментами TOOLS 4 BIM Dock";
                var paragraph1 = new Paragraph();
                paragraph1.Inlines.Add(new Bold(new Run("Как работать с инструментами TOOLS 4 BIM Dock")));
                helpItem1.FlowDocumentText = new FlowDocument(paragraph1);

                var paragraph2 = new Paragraph();
                paragraph2.Inlines.Add(new Run("Следуйте простой пошаговой инструкции, что гарантирует правильную установку и работу Dock."));
                helpItem1.FlowDocumentText.Blocks.Add(paragraph2);
                // A theme link that is not an absolute URI throws here, before the first Add, so
                // the list comes back empty.
                helpItem1.Link = new Uri(ThemeManager.GetGettingStartedLink());

                helpItem1.LinkText = string.Empty;
                helpItem1.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/Start48x48.png";

                itemsCollection.Add(helpItem1);

                // Second entry, despite the local name.
                var helpItem3 = new HelpItem();

                helpItem3.Title = Localization.GetString("labelSupprot", "Support");
                helpItem3.Text = "Если у Вас возникли трудности, Вы можете связаться с нами по почте:<br /><br /><a rel=\"nofollow\" href=\"mailto:helpme@vendor-e.example\">helpme@vendor-e.example</a><br /><br />Пожалуйста, опишите Вашу проблему/вопрос подробнее.";

                helpItem3.FlowDocumentText = new FlowDocument();

                var paragraph7 = new Paragraph();
                paragraph7.Inlines.Add(new Run("Если у Вас возникли трудности, Вы можете связаться с нами по почте:"));
                helpItem3.FlowDocumentText.Blocks.Add(paragraph7);

                var paragraph8 = new Paragraph();

                var hyperlink1 = new Hyperlink();
                hyperlink1.Inlines.Add("helpme@vendor-e.example");
                // Runs SupportMailWithLicenses with the mailto string, the same way the ZALTEZA
                // support link does.
                hyperlink1.Command = AppCommands.SupportMailWithLicenses;
                hyperlink1.CommandParameter = "mailto:helpme@vendor-e.example";
                paragraph8.Inlines.Add(hyperlink1);

                helpItem3.FlowDocumentText.Blocks.Add(paragraph8);

                var paragraph9 = new Paragraph();
                paragraph9.Inlines.Add(new Run("Пожалуйста, опишите Вашу проблему/вопрос подробнее."));
                helpItem3.FlowDocumentText.Blocks.Add(paragraph9);

                helpItem3.Link = null;
                helpItem3.LinkText = "";
                helpItem3.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/SupportZALTEZA.png";

                itemsCollection.Add(helpItem3);

                // Third and last entry.
                var helpItem5 = new HelpItem();
                helpItem5.Title = Localization.GetString("labelSocialMedia", "Social Media");
                helpItem5.Text = "<strong>Присоединяйтесь к сообществу ПСС</strong><br /><br />Присоединяйтесь к нам, чтобы оперативно узнавать о наиболее важных событиях, готовящихся конференциях и других интересных новостях.<br /><br /><a rel=\"nofollow\" href=\"http://www.youtube.com/user/VendorEChannel\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/youtube.png\" Width=\"28\" Height=\"28\"/></a> <a rel=\"nofollow\" href=\"https://www.facebook.com/groups/VendorEGroup\"><img src=\"/Dalsara.plus4revitDock18;component/Resources/Help/facebook.png\" Width=\"28\" Height=\"28\"/></a>";

                helpItem5.FlowDocumentText = new FlowDocument();

                var paragraph11 = new Paragraph();
                paragraph11.Inlines.Add(new Bold(new Run("Присоединяйтесь к сообществу ПСС")));
                helpItem5.FlowDocumentText.Blocks.Add(paragraph11);

                var paragraph12 = new Paragraph();
                paragraph12.Inlines.Add(new Run("Присоединяйтесь к нам, чтобы оперативно узнавать о наиболее важных событиях, готовящихся конференциях и других интересных новостях."));
                helpItem5.FlowDocumentText.Blocks.Add(paragraph12);

                // Two icons: YouTube first with no margin, then Facebook with a 5-unit left
                // margin, so the row spans 2 × 28 + 5 = 61 units.
                var paragraph13 = new Paragraph();

                var image1 = new System.Windows.Controls.Image();
                image1.Width = 28;
                image1.Height = 28;
                image1.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/youtube.png", UriKind.RelativeOrAbsolute));

                var youtubeLink = new Hyperlink();
                youtubeLink.Inlines.Add(image1);
                youtubeLink.Command = AppCommands.OpenLink;
                // This parameter uses http, while the Facebook parameter below uses https. Each
                // string goes to OpenLink exactly as written.
                youtubeLink.CommandParameter = "http://www.youtube.com/user/VendorEChannel";
                paragraph13.Inlines.Add(youtubeLink);

                var image2 = new System.Windows.Controls.Image();
                image2.Width = 28;
                image2.Height = 28;
                image2.Margin = new Thickness(5, 0, 0, 0);
                image2.Source = new BitmapImage(new Uri("pack://application:,,,/Dalsara.plus4revitDock18;component/Resources/Help/facebook.png", UriKind.RelativeOrAbsolute));

                var facebookLink = new Hyperlink();
                facebookLink.Inlines.Add(image2);
                facebookLink.Command = AppCommands.OpenLink;
                facebookLink.CommandParameter = "https://www.facebook.com/groups/VendorEGroup";
                paragraph13.Inlines.Add(facebookLink);

                helpItem5.FlowDocumentText.Blocks.Add(paragraph13);

                helpItem5.Link = null;
                helpItem5.LinkText = "";
                // This entry reuses the DALSARA social media image rather than the generic
                // social_media.png.
                helpItem5.ImageSource = "/Dalsara.plus4revitDock18;component/Resources/Help/social_media_dalsara.png";

                // Reached only if every earlier step succeeded.
                itemsCollection.Add(helpItem5);
            }
            catch
            {
            }
            // Holds up to three entries in the order they were added.
            return itemsCollection;
        }
    }
}
