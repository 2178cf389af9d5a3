// Stand-in for GongSolutions.Wpf.DragDrop: IDropTarget/IDropInfo, DropTargetAdorners and the attached
// properties IsDragSource, IsDropTarget and DropHandler. A drag starts on an item of an ItemsControl and
// carries the item's data; over a drop target the handler's DragOver sets the effects and the adorner,
// and its Drop receives the data (without a handler, the data is added to the target's items list).
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropInfo
    {
        object Data { get; }

        object TargetItem { get; }

        IEnumerable TargetCollection { get; }

        Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    public class DropTargetHighlightAdorner : Adorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(SystemColors.HighlightBrush, 2);
            drawingContext.DrawRectangle(null, pen, new Rect(this.AdornedElement.RenderSize));
        }
    }

    /// <summary>
    /// Only Highlight exists here. The library's DropTargetAdorners also offers Insert, which draws
    /// an insertion line.
    /// </summary>
    public static class DropTargetAdorners
    {
        public static Type Highlight
        {
            get { return typeof(DropTargetHighlightAdorner); }
        }
    }

    public class DropInfo : IDropInfo
    {
        public DropInfo(object data, UIElement target, DragEventArgs e)
        {
            this.Data = data;
            this.Effects = DragDropEffects.None;
            var itemsControl = target as ItemsControl;
            var element = e.OriginalSource as DependencyObject;
            if (itemsControl == null || element == null)
            {
                return;
            }

            var container = ItemsControl.ContainerFromElement(itemsControl, element);
            this.TargetItem = container == null ? null : itemsControl.ItemContainerGenerator.ItemFromContainer(container);
            this.TargetCollection = itemsControl.ItemsSource;
        }

        public object Data { get; }

        public object TargetItem { get; }

        public IEnumerable TargetCollection { get; }

        public Type DropTargetAdorner { get; set; }

        public DragDropEffects Effects { get; set; }
    }

    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        private const string DataFormat = "GongSolutions.Wpf.DragDrop";

        private static Point? dragStart;

        private static Adorner adorner;

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= DragSourceDown;
            element.PreviewMouseMove -= DragSourceMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSourceDown;
                element.PreviewMouseMove += DragSourceMove;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.DragOver -= TargetDragOver;
            element.DragLeave -= TargetDragLeave;
            element.Drop -= TargetDrop;
            if ((bool)e.NewValue)
            {
                element.DragOver += TargetDragOver;
                element.DragLeave += TargetDragLeave;
                element.Drop += TargetDrop;
            }
        }

        private static void DragSourceDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition((IInputElement)sender);
        }

        private static void DragSourceMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var source = sender as ItemsControl;
            if (source == null || dragStart == null || e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                return;
            }

            var delta = e.GetPosition(source) - dragStart.Value;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            dragStart = null;
            var container = ItemsControl.ContainerFromElement(source, (DependencyObject)e.OriginalSource);
            if (container == null)
            {
                return;
            }

            var item = source.ItemContainerGenerator.ItemFromContainer(container);
            // The drag carries only the item under the mouse, even when several are selected. The
            // library's drag data is the collection of selected items when more than one is
            // selected.
            System.Windows.DragDrop.DoDragDrop(source, new DataObject(DataFormat, item), DragDropEffects.Copy | DragDropEffects.Move);
        }

        private static IDropInfo Prepare(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            var dropInfo = new DropInfo(e.Data.GetData(DataFormat), target, e);
            var handler = GetDropHandler(target);
            if (handler != null)
            {
                handler.DragOver(dropInfo);
            }
            else if (dropInfo.TargetCollection is IList && dropInfo.Data != null)
            {
                dropInfo.Effects = DragDropEffects.Copy;
            }

            return dropInfo;
        }

        private static void TargetDragOver(object sender, DragEventArgs e)
        {
            var dropInfo = Prepare(sender, e);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
            TargetDragLeave(sender, e);
            if (dropInfo.DropTargetAdorner != null)
            {
                var layer = AdornerLayer.GetAdornerLayer((UIElement)sender);
                adorner = (Adorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, (UIElement)sender);
                layer?.Add(adorner);
            }
        }

        private static void TargetDragLeave(object sender, DragEventArgs e)
        {
            if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(adorner.AdornedElement)?.Remove(adorner);
                adorner = null;
            }
        }

        private static void TargetDrop(object sender, DragEventArgs e)
        {
            TargetDragLeave(sender, e);
            var dropInfo = Prepare(sender, e);
            if (dropInfo.Effects == DragDropEffects.None)
            {
                return;
            }

            // Without a handler, the data is appended to the end of the target list. The library's
            // default handler inserts it at the drop position instead.
            var handler = GetDropHandler((UIElement)sender);
            if (handler != null)
            {
                handler.Drop(dropInfo);
            }
            else
            {
                ((IList)dropInfo.TargetCollection).Add(dropInfo.Data);
            }

            e.Handled = true;
        }
    }
}
