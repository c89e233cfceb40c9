/*
 * Defines a user control whose Progress dependency property holds a fraction. WPF passes every
 * value through the coerce callback before storing it, so bindings and code always read a value
 * between 0 and 1.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Dalsara.plus4revitDock18.Views.Controls
{
    /// <summary>
    /// Interaction logic for HorizontalProgressBar.xaml
    /// </summary>
    public partial class HorizontalProgressBar : UserControl
    {
        public static DependencyProperty ProgressProperty;

        static HorizontalProgressBar()
        {
            Type tControl = typeof(HorizontalProgressBar);
            // Registered with a default of 0.0 and no change callback, so the coerce callback
            // alone shapes stored values.
            ProgressProperty = DependencyProperty.Register("Progress", typeof(double), tControl,
            new PropertyMetadata((double)(0.0), null, new CoerceValueCallback(HorizontalProgressBar.ProgressCoerceCallBack)));
        }
        public HorizontalProgressBar()
        {
            this.InitializeComponent();
        }
       
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        private static Object ProgressCoerceCallBack(DependencyObject d, Object baseValue)
        {
            double doubleVal = (double)baseValue;
            // Clamps to the range 0 to 1: 1.7 becomes 1, -0.2 becomes 0, and 0.45 stays 0.45.
            double result = Math.Max(0, Math.Min(1, doubleVal));
            return result;
        }


    }
}
