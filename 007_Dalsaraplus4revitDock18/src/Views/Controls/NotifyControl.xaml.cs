/*
 * Defines a user control that carries eight dependency properties describing a notification: its
 * size, vertical and horizontal alignment, background and foreground brushes, margin, message text
 * and whether it is shown. The static constructor registers each property with a default once for
 * the type. The CLR properties below only read and write those registered values, so XAML bindings
 * and code see the same state. None of the properties has a coerce or change callback, so any
 * value of the right type is stored as given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalsara.plus4revitDock18.Views.Controls
{
    /// <summary>
    /// Interaction logic for NotifyControl.xaml
    /// </summary>
    public partial class NotifyControl : UserControl
    {
        public static DependencyProperty NotificationSizeProperty;
        /// <summary>
        /// Field name, registered name and CLR property name all use the Alingment spelling, and
        /// bindings in XAML must use it too.
        /// </summary>
        public static DependencyProperty NotificationVerticalAlingmentProperty;
        /// <summary>
        /// The field is named HorizontalNotificationAlingmentProperty, but it registers the name
        /// NotificationHorizontalAlingment, which matches the CLR property. XAML and bindings go by
        /// that registered name.
        /// </summary>
        public static DependencyProperty HorizontalNotificationAlingmentProperty;
        public static DependencyProperty NotificationBackgroundProperty;
        public static DependencyProperty NotificationForegroundProperty;
        public static DependencyProperty NotificationMarginProperty;
        public static DependencyProperty NotificationMessageProperty;
        public static DependencyProperty NotificationVisibleProperty;

        static NotifyControl()
        {
            Type tControl = typeof(NotifyControl);
            // Defaults to 30. No callback limits the value, so any int, including zero or a
            // negative number, is stored.
            NotificationSizeProperty = DependencyProperty.Register("NotificationSize", typeof(int), tControl, new PropertyMetadata(30));
            // The defaults are Bottom here and Right on the next line.
            NotificationVerticalAlingmentProperty = DependencyProperty.Register("NotificationVerticalAlingment", typeof(VerticalAlignment), tControl, new PropertyMetadata(VerticalAlignment.Bottom));
            HorizontalNotificationAlingmentProperty = DependencyProperty.Register("NotificationHorizontalAlingment", typeof(HorizontalAlignment), tControl, new PropertyMetadata(HorizontalAlignment.Right));
            // Each default brush is created once in this static constructor and shared as the
            // default by every NotifyControl instance.
            NotificationBackgroundProperty = DependencyProperty.Register("NotificationBackground", typeof(Brush), tControl, new PropertyMetadata(new SolidColorBrush(Colors.Red)));
            NotificationForegroundProperty = DependencyProperty.Register("NotificationForeground", typeof(Brush), tControl, new PropertyMetadata(new SolidColorBrush(Colors.White)));
            // default(Thickness) is zero on all four sides.
            NotificationMarginProperty = DependencyProperty.Register("NotificationMargin", typeof(Thickness), tControl, new PropertyMetadata(default(Thickness)));
            // A new control starts with an empty message rather than null.
            NotificationMessageProperty = DependencyProperty.Register("NotificationMessage", typeof(string), tControl, new PropertyMetadata(""));
            // Starts false until a binding, style or code sets it.
            NotificationVisibleProperty = DependencyProperty.Register("NotificationVisible", typeof(bool), tControl, new PropertyMetadata(false));
        }
        public NotifyControl()
        {
            InitializeComponent();
        }



        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. WPF bindings and styles set the
        /// dependency property directly and skip these setters, so logic added here would not run
        /// for those updates.
        /// </summary>
        public int NotificationSize
        {
            get
            {
                return (int)base.GetValue(NotificationSizeProperty);
            }
            set
            {
                base.SetValue(NotificationSizeProperty, value);
            }
        }
        public VerticalAlignment NotificationVerticalAlingment
        {
            get
            {
                return (VerticalAlignment)base.GetValue(NotificationVerticalAlingmentProperty);
            }
            set
            {
                base.SetValue(NotificationVerticalAlingmentProperty, value);
            }
        }
        public HorizontalAlignment NotificationHorizontalAlingment
        {
            get
            {
                // Reads through HorizontalNotificationAlingmentProperty, the field registered
                // under this property's name.
                return (HorizontalAlignment)base.GetValue(HorizontalNotificationAlingmentProperty);
            }
            set
            {
                base.SetValue(HorizontalNotificationAlingmentProperty, value);
            }
        }
        public Brush NotificationBackground
        {
            get
            {
                return (Brush)base.GetValue(NotificationBackgroundProperty);
            }
            set
            {
                base.SetValue(NotificationBackgroundProperty, value);
            }
        }
        public Brush NotificationForeground
        {
            get
            {
                return (Brush)base.GetValue(NotificationForegroundProperty);
            }
            set
            {
                base.SetValue(NotificationForegroundProperty, value);
            }
        }
        public Thickness NotificationMargin
        {
            get
            {
                return (Thickness)base.GetValue(NotificationMarginProperty);
            }
            set
            {
                base.SetValue(NotificationMarginProperty, value);
            }
        }
        public string NotificationMessage
        {
            get
            {
                return (string)base.GetValue(NotificationMessageProperty);
            }
            set
            {
                base.SetValue(NotificationMessageProperty, value);
            }
        }
        public bool NotificationVisible
        {
            get
            {
                return (bool)base.GetValue(NotificationVisibleProperty);
            }
            set
            {
                base.SetValue(NotificationVisibleProperty, value);
            }
        }
    }
}
