// Replacement for the outside library VirtualizingWrapPanel (WpfToolkit.Controls): items in wrapping rows of the first item's size;
// as a scroll viewer's content it creates only the rows in view. Groups, or a panel outside a scroll viewer, get every item, groups one per row.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace WpfToolkit.Controls
{
    public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        private const double LineSize = 16;
        private Size _itemSize = Size.Empty;
        private Size _cellSize = new Size(1, 1);
        private Size _extent;
        private Size _viewport;
        private Point _offset;
        private int _itemsPerRow = 1;
        private bool _uniform;

        protected override Size MeasureOverride(Size availableSize)
        {
            var children = InternalChildren; // touched first so that the generator exists
            var generator = (ItemContainerGenerator)ItemContainerGenerator;
            var items = generator.Items;
            int count = items.Count;
            _uniform = ScrollOwner != null && !double.IsInfinity(availableSize.Width) && !double.IsInfinity(availableSize.Height)
                && !(count > 0 && items[0] is CollectionViewGroup);

            Size desired;
            if (_uniform)
            {
                if (_itemSize.IsEmpty && count > 0)
                {
                    Realize(0, 0, new Size(double.PositiveInfinity, double.PositiveInfinity));
                    _itemSize = children[0].DesiredSize;
                }
                var size = _cellSize = _itemSize.IsEmpty ? new Size(1, 1) : new Size(Math.Max(1, _itemSize.Width), Math.Max(1, _itemSize.Height));
                _itemsPerRow = Math.Max(1, (int)(availableSize.Width / size.Width));
                int rows = (count + _itemsPerRow - 1) / _itemsPerRow;
                UpdateScrollInfo(availableSize, new Size(availableSize.Width, rows * size.Height));
                int firstRow = (int)(_offset.Y / size.Height);
                int lastRow = (int)Math.Ceiling((_offset.Y + availableSize.Height) / size.Height);
                int first = Math.Min(count, firstRow * _itemsPerRow);
                int last = Math.Min(count, (lastRow + 1) * _itemsPerRow) - 1;
                Realize(first, last, size);
                Cleanup(first, last);
                desired = availableSize;
            }
            else
            {
                Realize(0, count - 1, new Size(availableSize.Width, double.PositiveInfinity));
                Size total = Flow(availableSize.Width, null);
                if (ScrollOwner != null)
                    UpdateScrollInfo(availableSize, total);
                desired = new Size(double.IsInfinity(availableSize.Width) ? total.Width : Math.Min(total.Width, availableSize.Width),
                    double.IsInfinity(availableSize.Height) ? total.Height : Math.Min(total.Height, availableSize.Height));
            }
            return desired;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_uniform)
            {
                var generator = ItemContainerGenerator;
                for (int i = 0; i < InternalChildren.Count; i++)
                {
                    int index = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                    InternalChildren[i].Arrange(new Rect((index % _itemsPerRow) * _cellSize.Width,
                        (index / _itemsPerRow) * _cellSize.Height - _offset.Y, _cellSize.Width, _cellSize.Height));
                }
            }
            else
            {
                Flow(finalSize.Width, finalSize.Width);
            }
            return finalSize;
        }

        /// <summary>Lays the children out left to right in rows; arranges them when given the width to arrange in. Returns the size taken.</summary>
        private Size Flow(double width, double? arrangeWidth)
        {
            double x = 0, y = 0, rowHeight = 0, maxWidth = 0;
            foreach (UIElement child in InternalChildren)
            {
                var size = child.DesiredSize;
                bool fullRow = child is GroupItem;
                if (x > 0 && (fullRow || x + size.Width > width))
                {
                    y += rowHeight;
                    x = 0;
                    rowHeight = 0;
                }
                if (arrangeWidth != null)
                    child.Arrange(new Rect(x, y - _offset.Y, fullRow ? Math.Max(size.Width, arrangeWidth.Value) : size.Width, size.Height));
                x += size.Width;
                rowHeight = Math.Max(rowHeight, size.Height);
                maxWidth = Math.Max(maxWidth, x);
                if (fullRow)
                    x = width;
            }
            return new Size(maxWidth, y + rowHeight);
        }

        private void Realize(int first, int last, Size childSize)
        {
            if (last < first)
                return;
            var generator = ItemContainerGenerator;
            var position = generator.GeneratorPositionFromIndex(first);
            int childIndex = position.Offset == 0 ? position.Index : position.Index + 1;
            using (generator.StartAt(position, GeneratorDirection.Forward, true))
            {
                for (int i = first; i <= last; i++, childIndex++)
                {
                    var child = (UIElement)generator.GenerateNext(out bool newlyRealized);
                    if (newlyRealized)
                    {
                        if (childIndex >= InternalChildren.Count)
                            AddInternalChild(child);
                        else
                            InsertInternalChild(childIndex, child);
                        generator.PrepareItemContainer(child);
                    }
                    child.Measure(childSize);
                }
            }
        }

        private void Cleanup(int first, int last)
        {
            var generator = ItemContainerGenerator;
            for (int i = InternalChildren.Count - 1; i >= 0; i--)
            {
                var position = new GeneratorPosition(i, 0);
                int index = generator.IndexFromGeneratorPosition(position);
                if (index < first || index > last)
                {
                    generator.Remove(position, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    _itemSize = Size.Empty;
                    SetVerticalOffset(0);
                    break;
            }
            base.OnItemsChanged(sender, args);
            InvalidateMeasure();
        }

        private void UpdateScrollInfo(Size viewport, Size extent)
        {
            _viewport = viewport;
            _extent = extent;
            _offset.Y = Math.Max(0, Math.Min(_offset.Y, _extent.Height - _viewport.Height));
            ScrollOwner?.InvalidateScrollInfo();
        }

        public bool CanVerticallyScroll { get; set; }
        public bool CanHorizontallyScroll { get; set; }
        public double ExtentWidth => _extent.Width;
        public double ExtentHeight => _extent.Height;
        public double ViewportWidth => _viewport.Width;
        public double ViewportHeight => _viewport.Height;
        /// <summary>
        /// This stub scrolls only vertically: the horizontal offset stays 0 and the horizontal
        /// scroll calls below do nothing. The library panel can also lay out and scroll sideways.
        /// </summary>
        public double HorizontalOffset => 0;
        public double VerticalOffset => _offset.Y;
        public ScrollViewer ScrollOwner { get; set; }

        public void LineUp() => SetVerticalOffset(VerticalOffset - LineSize);
        public void LineDown() => SetVerticalOffset(VerticalOffset + LineSize);
        public void PageUp() => SetVerticalOffset(VerticalOffset - ViewportHeight);
        public void PageDown() => SetVerticalOffset(VerticalOffset + ViewportHeight);
        public void MouseWheelUp() => SetVerticalOffset(VerticalOffset - 3 * LineSize);
        public void MouseWheelDown() => SetVerticalOffset(VerticalOffset + 3 * LineSize);
        public void LineLeft() { }
        public void LineRight() { }
        public void PageLeft() { }
        public void PageRight() { }
        public void MouseWheelLeft() { }
        public void MouseWheelRight() { }
        public void SetHorizontalOffset(double offset) { }

        public void SetVerticalOffset(double offset)
        {
            offset = Math.Max(0, Math.Min(offset, ExtentHeight - ViewportHeight));
            if (offset == _offset.Y)
                return;
            _offset.Y = offset;
            ScrollOwner?.InvalidateScrollInfo();
            InvalidateMeasure();
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            var bounds = visual.TransformToAncestor(this).TransformBounds(rectangle);
            if (bounds.Top < 0)
                SetVerticalOffset(VerticalOffset + bounds.Top);
            else if (bounds.Bottom > ViewportHeight)
                SetVerticalOffset(VerticalOffset + Math.Min(bounds.Top, bounds.Bottom - ViewportHeight));
            return rectangle;
        }
    }
}
