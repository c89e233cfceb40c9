/*
 * A WPF control that shows its Content and, while IsModal is true, shows ModalContent over it and
 * disables the content below. It uses no template: both presenters sit in one Grid, which the
 * control adds as its only logical and visual child and measures and arranges itself. Setting
 * IsModal, directly or through ShowModalContent and HideModalContent, runs Layout, which switches
 * the overlay's visibility and the lower content's enabled state.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Selnotia.ModalContentPresenter
{
    /// <summary>
    /// Shows its content, and over it, while modal, its modal content; the content below takes no
    /// input then.
    /// </summary>
    [ContentProperty("Content")]
    public class ModalContentPresenter : ContentControl
    {
        public static readonly DependencyProperty ModalContentProperty = DependencyProperty.Register(nameof(ModalContent), typeof(object), typeof(ModalContentPresenter));
        /// <summary>
        /// The change callback runs Layout however IsModal is set, a binding included, so the
        /// presenters follow it.
        /// </summary>
        public static readonly DependencyProperty IsModalProperty = DependencyProperty.Register(nameof(IsModal), typeof(bool), typeof(ModalContentPresenter), new PropertyMetadata(false, (d, e) => ((ModalContentPresenter)d).Layout()));

        private readonly Grid _root = new Grid();
        private readonly ContentPresenter _primary = new ContentPresenter();
        /// <summary>
        /// Added after _primary, so in the same Grid cell it is drawn on top. It starts collapsed
        /// because IsModal starts false.
        /// </summary>
        private readonly ContentPresenter _modal = new ContentPresenter { Visibility = Visibility.Collapsed };

        public ModalContentPresenter()
        {
            _root.Children.Add(_primary);
            _root.Children.Add(_modal);
            // Both presenters bind to this control's own properties, so a later change to Content
            // or ModalContent reaches them.
            _primary.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(Content)) { Source = this });
            _modal.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(ModalContent)) { Source = this });
            // With no template, the Grid added below is all that is rendered.
            Template = null;
            AddLogicalChild(_root);
            AddVisualChild(_root);
        }

        public object ModalContent
        {
            get => GetValue(ModalContentProperty);
            set => SetValue(ModalContentProperty, value);
        }

        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        public void ShowModalContent() => IsModal = true;

        public void HideModalContent() => IsModal = false;

        /// <summary>
        /// Modal while the work runs; gives its result.
        /// </summary>
        public async Task<T> ShowModalContent<T>(T argument, Func<T, Task<T>> work)
        {
            // The finally block hides the overlay even when the work throws, and the exception
            // still reaches the caller.
            ShowModalContent();
            try
            {
                return await work(argument);
            }
            finally
            {
                HideModalContent();
            }
        }

        private void Layout()
        {
            _modal.Visibility = IsModal ? Visibility.Visible : Visibility.Collapsed;
            // Disabling the lower presenter disables its whole subtree, so it takes no input while
            // the overlay shows.
            _primary.IsEnabled = !IsModal;
        }

        /// <summary>
        /// There is exactly one visual child, the Grid, and GetVisualChild returns it whatever the
        /// index.
        /// </summary>
        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _root;

        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            // The control asks for the size the Grid needs, that is the larger of the two
            // presenters in its single cell.
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
