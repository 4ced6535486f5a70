// Stand-in for the Blend SDK's Microsoft.Expression.Interactions, which the package registry does
// not serve: only the drag behaviour that UCRegistFaceImageEvaluation uses.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Microsoft.Expression.Interactivity.Layout
{
    /// <summary>
    /// Lets the user drag the element with the left mouse button.
    /// </summary>
    public class MouseDragElementBehavior : Behavior
    {
        /// <summary>The mouse position of the last move, relative to the window's content</summary>
        private Point last;

        /// <summary>Keeps the element inside its parent</summary>
        public bool ConstrainToParentBounds { get; set; }

        /// <summary>The element's left edge relative to the window's content; NaN until dragged</summary>
        public double X { get; private set; }

        /// <summary>The element's top edge relative to the window's content; NaN until dragged</summary>
        public double Y { get; private set; }

        public MouseDragElementBehavior()
        {
            this.X = double.NaN;
            this.Y = double.NaN;
        }

        private FrameworkElement Element
        {
            get { return (FrameworkElement)this.AssociatedObject; }
        }

        private UIElement Root
        {
            get { return (UIElement)Window.GetWindow(this.Element).Content; }
        }

        protected override void OnAttached()
        {
            this.Element.MouseLeftButtonDown += this.ElementMouseLeftButtonDown;
            this.Element.MouseMove += this.ElementMouseMove;
            this.Element.MouseLeftButtonUp += this.ElementMouseLeftButtonUp;
        }

        private void ElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.last = e.GetPosition(this.Root);
            this.Element.CaptureMouse();
            e.Handled = true;
        }

        private void ElementMouseMove(object sender, MouseEventArgs e)
        {
            if (!this.Element.IsMouseCaptured)
            {
                return;
            }
            Vector move = e.GetPosition(this.Root) - this.last;
            if (this.ConstrainToParentBounds)
            {
                FrameworkElement parent = (FrameworkElement)VisualTreeHelper.GetParent(this.Element);
                Point inParent = this.Element.TranslatePoint(new Point(), parent);
                move.X = Math.Max(-inParent.X, Math.Min(move.X, parent.ActualWidth - this.Element.ActualWidth - inParent.X));
                move.Y = Math.Max(-inParent.Y, Math.Min(move.Y, parent.ActualHeight - this.Element.ActualHeight - inParent.Y));
            }
            Point corner = this.Element.TranslatePoint(new Point(), this.Root);
            TranslateTransform shift = this.Element.RenderTransform as TranslateTransform ?? new TranslateTransform();
            shift.X += move.X;
            shift.Y += move.Y;
            this.Element.RenderTransform = shift;
            this.last += move;
            this.X = corner.X + move.X;
            this.Y = corner.Y + move.Y;
        }

        private void ElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Element.ReleaseMouseCapture();
        }
    }
}
