/*
 * Draws an editable preview of the selected winner certificate on DesignerCanvas and keeps it in
 * step with the view model. The constructor subscribes to the collection and property events of
 * every definition and its elements. Those handlers either rebuild the whole canvas through
 * DrawCanvas, on a new selection or a definition change, or patch single visuals when an element
 * is added, removed or edited. CreateUiElement turns an element into a styled, tagged
 * ContentControl whose canvas position is bound two-way to the element's pixel coordinates, and
 * drags write moves back the same way. Margins are treated as centimetres and converted to WPF
 * units with cm / 2.54 * 96.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Scrutinus.Dialogs.DialogViewModels;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Scrutinus.Localization;
using Xceed.Wpf.Toolkit;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Interaction logic for DesignWinnerCertificate.xaml
    /// </summary>
    public partial class DesignWinnerCertificate : Page
    {
        /// <summary>
        /// Read from the DataContext once, in the constructor, and used by every drawing and event
        /// method afterwards.
        /// </summary>
        readonly DesignWinnerCertificateViewModel viewModel;

        public DesignWinnerCertificate()
        {
            InitializeComponent();
            // The DataContext must already be a DesignWinnerCertificateViewModel once
            // InitializeComponent has run; otherwise viewModel is null and the loop below throws.
            viewModel = this.DataContext as DesignWinnerCertificateViewModel;

            foreach (WinnerCertificateDefinition winnerCertificateDefinition in viewModel.WinnerCertificateDefinitions)
            {
                winnerCertificateDefinition.Elements.CollectionChanged += ElementsOnCollectionChanged;
                // Any property change on any definition, selected or not, rebuilds the whole
                // canvas.
                winnerCertificateDefinition.PropertyChanged += (sender, args) => DrawCanvas();

                //register an event handler for all existing items
                foreach (WinnerCertificateElement element in winnerCertificateDefinition.Elements)
                {
                    // Elements added later get this handler in ElementsOnCollectionChanged
                    // instead.
                    element.PropertyChanged += WinnerCertificateElementOnPropertyChanged;
                }
            }
            viewModel.WinnerCertificateDefinitions.CollectionChanged += WinnerCertificateDefinitionsOnCollectionChanged;
            viewModel.PropertyChanged += ViewModelOnPropertyChanged;

            // DrawCanvas reads SelectedWinnerCertificateDefinition without a null check, so
            // drawing waits until a definition is selected.
            if (viewModel.SelectedWinnerCertificateDefinition != null)
            {
                DrawCanvas();
            }
        }

        private void ColorPicker_OnSelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
        }

        /// <summary>
        /// Builds one element's visual: a non-hit-testable Border holding an Image or a TextBlock,
        /// wrapped in a ContentControl styled with DesignerItemStyle. The ContentControl's Tag
        /// holds the element, and its Canvas.Top and Canvas.Left are bound two-way to TopInPixel
        /// and LeftInPixel. The result is stored in item.UiElementOnCanvas, where the property
        /// handler and the removal code find it again.
        /// </summary>
        private void CreateUiElement(WinnerCertificateElement item)
        {
            // create UI Element for the item
            Border border = new Border
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(1f),
                Background = Brushes.Transparent,
                IsHitTestVisible = false
            };
            // Only a positive rotation gets a transform; zero or a negative value leaves the
            // border unrotated.
            if (item.Rotation > 0)
            {
                border.LayoutTransform = new RotateTransform(item.Rotation);
            }

            // Non-text elements show their type's localized name, looked up by the key prefix plus
            // the enum value's name; text elements show their own text instead.
            string displayText = LocalizationService.Resolve("Scrutinus:Text:WinnerCertificateElementTypesDisplay_" + item.ElementType);
            if (item.ElementType == WinnerCertificateElementTypes.Text)
            {
                displayText = item.Text;
            }

            if (item.ElementType == WinnerCertificateElementTypes.Picture)
            {
                BitmapImage bitmapImage = new BitmapImage();
                // The element's Text holds the picture path; when no file exists there, the bitmap
                // is never initialized.
                if (File.Exists(item.Text))
                {
                    bitmapImage.BeginInit();
                    // A path chosen in the file dialog is absolute; a relative one is read against
                    // the application's base location.
                    bitmapImage.UriSource = new System.Uri(item.Text, UriKind.RelativeOrAbsolute);
                    // OnLoad reads the whole image during EndInit, so the file is not held open
                    // afterwards.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                }

                // Pictures get a fixed size from the element, whereas text borders size to their
                // content unless centred below.
                border.Width = item.WidthInPixel;
                border.Height = item.HeightInPixel;
                border.Child = new Image
                    {
                        Source = bitmapImage,
                        Width = item.WidthInPixel,
                        Height = item.HeightInPixel,
                        Stretch = Stretch.Fill
                    };
            }
            else
            {
                border.Child = new TextBlock
                {
                    Text = displayText,
                    Background = Brushes.Transparent,
                    Foreground = new SolidColorBrush(item.Color),
                    FontFamily = item.FontFamily,
                    FontSize = item.FontSize,
                    FontWeight = FontWeight.FromOpenTypeWeight(item.FontWeight),
                    HorizontalAlignment = item.HorizontalAlignment,
                    VerticalAlignment = item.VerticalAlignment,
                    IsHitTestVisible = false
                };
            }

            // A centred element is pinned to the left margin, and its border spans the width
            // between both margins. For example, a canvas 794 wide with 2 cm margins gives left =
            // 2 / 2.54 * 96 ≈ 75.6 and innerWidth ≈ 794 − 75.6 − 75.6 ≈ 642.8. Setting Left and
            // LeftInPixel here raises events that WinnerCertificateElementOnPropertyChanged
            // deliberately ignores.
            if (item.HorizontalAlignment == System.Windows.HorizontalAlignment.Center)
            {
                //innerer Rand = gesamt rand - rechter rand - linker rand
                double innerWidth = DesignerCanvas.Width - (viewModel.SelectedWinnerCertificateDefinition.RightMargin / 2.54 * 96d)
                    - (viewModel.SelectedWinnerCertificateDefinition.LeftMargin / 2.54 * 96d);
                double left = (viewModel.SelectedWinnerCertificateDefinition.LeftMargin / 2.54 * 96d);
                item.LeftInPixel = left;
                item.Left = viewModel.SelectedWinnerCertificateDefinition.LeftMargin;
                border.SetValue(WidthProperty, innerWidth);
            }
            else
            {
                // Clears any width so a non-centred text border shrinks to fit its text.
                border.SetValue(WidthProperty, DependencyProperty.UnsetValue);
            }


            // FindResource throws if no DesignerItemStyle resource is in scope.
            var designerItemStyle = FindResource("DesignerItemStyle") as Style;
            ContentControl designerItem = new ContentControl
            {
                Content = border,
                Style = designerItemStyle,
                Tag = item
            };

            // With TwoWay, moving the control on the canvas writes the new position back into the
            // element, and changing the element moves the control.
            var topBinding = new Binding("TopInPixel")
            {
                Source = item,
                Mode = BindingMode.TwoWay
            };
            designerItem.SetBinding(Canvas.TopProperty, topBinding);

            var leftBinding = new Binding("LeftInPixel")
            {
                Source = item,
                Mode = BindingMode.TwoWay
            };
            designerItem.SetBinding(Canvas.LeftProperty, leftBinding);

            designerItem.MouseDoubleClick += (sender, args) =>
                {
                    var tempSelection = sender as ContentControl;
                    if (tempSelection != null)
                    {
                        // Double-click sets the Selector.IsSelected attached property on the item.
                        Selector.SetIsSelected(tempSelection, true);
                    }
                };

            item.UiElementOnCanvas = designerItem;

            Canvas.SetLeft(item.UiElementOnCanvas, item.LeftInPixel);
            Canvas.SetTop(item.UiElementOnCanvas, item.TopInPixel);

            // The canvas is the only owner of this visual; DrawCanvas clears it, and a removed
            // element takes its visual off here.
            DesignerCanvas.Children.Add(item.UiElementOnCanvas);
        }



        /// <summary>
        /// Rebuilds the canvas from scratch: every child is removed, the help lines are drawn first
        /// so they lie beneath the elements, then one visual is made per element of the selected
        /// definition. The caller must make sure a definition is selected.
        /// </summary>
        private void DrawCanvas()
        {
            DesignerCanvas.Children.Clear();
            DrawHelpLines();
            foreach (WinnerCertificateElement winnerCertificateElement in viewModel.SelectedWinnerCertificateDefinition.Elements)
            {
                CreateUiElement(winnerCertificateElement);
            }
        }

        /// <summary>
        /// Draws the guide lines. Left and right lines are solid gray at the definition's margins.
        /// Top and bottom lines sit at a fixed 96 / 2.54 ≈ 37.8 units (1 cm) from the edges,
        /// whatever the definition says. Dashed black lines mark both centres.
        /// </summary>
        private void DrawHelpLines()
        {
            Line leftMarginLine = new Line
            {
                X1 = (viewModel.SelectedWinnerCertificateDefinition.LeftMargin / 2.54 * 96d),
                X2 = (viewModel.SelectedWinnerCertificateDefinition.LeftMargin / 2.54 * 96d),
                Y1 = 0,
                Y2 = DesignerCanvas.Height,
                Stroke = Brushes.Gray,
                StrokeThickness = 2
            };
            DesignerCanvas.Children.Add(leftMarginLine);
            Line rightMarginLine = new Line
            {
                X1 = DesignerCanvas.Width - (viewModel.SelectedWinnerCertificateDefinition.RightMargin / 2.54 * 96d),
                X2 = DesignerCanvas.Width - (viewModel.SelectedWinnerCertificateDefinition.RightMargin / 2.54 * 96d),
                Y1 = 0,
                Y2 = DesignerCanvas.Height,
                Stroke = Brushes.Gray,
                StrokeThickness = 2
            };
            DesignerCanvas.Children.Add(rightMarginLine);
            Line topMarginLine = new Line
            {
                X1 = 0,
                X2 = DesignerCanvas.Width,
                Y1 = 96 / 2.54,
                Y2 = 96 / 2.54,
                Stroke = Brushes.Gray,
                StrokeThickness = 2
            };
            DesignerCanvas.Children.Add(topMarginLine);
            Line bottomMarginLine = new Line
            {
                X1 = 0,
                X2 = DesignerCanvas.Width,
                Y1 = DesignerCanvas.Height - (96 / 2.54),
                Y2 = DesignerCanvas.Height - (96 / 2.54),
                Stroke = Brushes.Gray,
                StrokeThickness = 2
            };

            DesignerCanvas.Children.Add(bottomMarginLine);
            Line verticalCenterLine = new Line
            {
                X1 = DesignerCanvas.Width / 2,
                X2 = DesignerCanvas.Width / 2,
                Y1 = 0,
                Y2 = DesignerCanvas.Height,
                Stroke = Brushes.Black,
                StrokeThickness = 1,
                StrokeDashArray = { 2, 4 }
            };
            DesignerCanvas.Children.Add(verticalCenterLine);
            // The variable is reused for the horizontal centre line across half the canvas height.
            verticalCenterLine = new Line
            {
                X1 = 0,
                X2 = DesignerCanvas.Width,
                Y1 = DesignerCanvas.Height / 2,
                Y2 = DesignerCanvas.Height / 2,
                Stroke = Brushes.Black,
                StrokeThickness = 1,
                StrokeDashArray = { 2, 4 }
            };
            DesignerCanvas.Children.Add(verticalCenterLine);
        }

        /// <summary>
        /// Keeps the canvas in step with element collections: added elements get the property
        /// handler and a visual, and removed elements lose their visual. It is subscribed on every
        /// definition's Elements, not only on the selected one.
        /// </summary>
        private void ElementsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (notifyCollectionChangedEventArgs.NewItems != null)
            {
                //NewItems for elements - register event and create UI Element
                foreach (var newItem in notifyCollectionChangedEventArgs.NewItems)
                {
                    var newWinnerCertificateElement = newItem as WinnerCertificateElement;
                    if (newWinnerCertificateElement != null)
                    {
                        // Subscribing before CreateUiElement means the Left and LeftInPixel
                        // changes made for centred items already reach the property handler, which
                        // skips them.
                        newWinnerCertificateElement.PropertyChanged += WinnerCertificateElementOnPropertyChanged;
                        CreateUiElement(newWinnerCertificateElement);
                    }
                }
            }
            if (notifyCollectionChangedEventArgs.OldItems != null)
            {
                //OldItems for elements - remove UI Element
                foreach (var oldItem in notifyCollectionChangedEventArgs.OldItems)
                {
                    var oldWinnerCertificateElement = oldItem as WinnerCertificateElement;
                    if (oldWinnerCertificateElement != null)
                    {
                        // Relies on UiElementOnCanvas having been set when the element was drawn.
                        DesignerCanvas.Children.Remove(oldWinnerCertificateElement.UiElementOnCanvas);
                    }
                }
            }
        }

        /// <summary>
        /// Copies a control's current Canvas.Left and Canvas.Top into the element found in its Tag;
        /// it does nothing for any other sender.
        /// </summary>
        private void PositionChangedHandler(object sender, EventArgs eventArgs)
        {
            var changedItem = sender as ContentControl;
            if (changedItem == null) return;

            WinnerCertificateElement winnerCertificateElement = changedItem.Tag as WinnerCertificateElement;
            if (winnerCertificateElement == null) return;

            winnerCertificateElement.LeftInPixel = (double)changedItem.GetValue(Canvas.LeftProperty);
            winnerCertificateElement.TopInPixel = (double)changedItem.GetValue(Canvas.TopProperty);
        }

        private void DesignerItem_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Dragging an element's thumb (DesignerItemStyle) moves it; the position goes back
            // through PositionChangedHandler.
            var item = (ContentControl)sender;
            // Adds the drag offset to the current position; for example, a left of 100 and a
            // HorizontalChange of 5 give 105.
            Canvas.SetLeft(item, Canvas.GetLeft(item) + e.HorizontalChange);
            Canvas.SetTop(item, Canvas.GetTop(item) + e.VerticalChange);
            PositionChangedHandler(item, e);
        }

        /// <summary>
        /// Redraws the whole canvas when either the selected definition or the selected element
        /// changes, but only while a definition is selected, since DrawCanvas needs one.
        /// </summary>
        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "SelectedWinnerCertificateDefinition")
            {
                if (viewModel.SelectedWinnerCertificateDefinition != null)
                {
                    DrawCanvas();
                }
            }
            if (propertyChangedEventArgs.PropertyName == "SelectedWinnerCertificateElement")
            {
                if (viewModel.SelectedWinnerCertificateDefinition != null)
                {
                    DrawCanvas();
                }
            }
        }

        /// <summary>
        /// Subscribes ElementsOnCollectionChanged on definitions added to the list and unsubscribes
        /// it on removed ones.
        /// </summary>
        private void WinnerCertificateDefinitionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (notifyCollectionChangedEventArgs.NewItems != null)
            {
                foreach (var addItem in notifyCollectionChangedEventArgs.NewItems)
                {
                    WinnerCertificateDefinition definition = addItem as WinnerCertificateDefinition;

                    //register elements changed collection
                    definition.Elements.CollectionChanged += ElementsOnCollectionChanged;
                }
            }
            if (notifyCollectionChangedEventArgs.OldItems != null)
            {
                foreach (var removeItem in notifyCollectionChangedEventArgs.OldItems)
                {
                    WinnerCertificateDefinition definition = removeItem as WinnerCertificateDefinition;

                    //unregister elements changed collection
                    definition.Elements.CollectionChanged -= ElementsOnCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Updates an element's existing visual in place instead of rebuilding the canvas.
        /// </summary>
        private void WinnerCertificateElementOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The centring branch below sets both of these properties, so handling them here would
            // re-enter this method. TopInPixel is not in this list, so vertical moves run the full
            // refresh.
            if ((propertyChangedEventArgs.PropertyName == "LeftInPixel") || (propertyChangedEventArgs.PropertyName == "Left"))
            {
                //ignore position changes here
                return;
            }

            var item = sender as WinnerCertificateElement;
            // Elements not yet drawn have no visual to update.
            if (item == null || item.UiElementOnCanvas == null) return;
            var contentControl = item.UiElementOnCanvas as ContentControl;
            // Relies on the ContentControl, Border and child layout built by CreateUiElement;
            // textBlock is null for pictures.
            var border = contentControl.Content as Border;
            var textBlock = border.Child as TextBlock;
            // The picture is reloaded only when its path in Text changes; a new Image replaces the
            // border's child.
            if (item.ElementType == WinnerCertificateElementTypes.Picture && propertyChangedEventArgs.PropertyName == "Text")
            {
                var image = new Image();
                var bitmap = new BitmapImage();
                if (File.Exists(item.Text))
                {
                    bitmap.BeginInit();
                    bitmap.UriSource = new System.Uri(item.Text, UriKind.RelativeOrAbsolute);
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                }
                image.Stretch = Stretch.Fill;
                image.Source = bitmap;
                border.Child = image;
            }

            string displayText = LocalizationService.Resolve("Scrutinus:Text:WinnerCertificateElementTypesDisplay_" + item.ElementType);
            if (item.ElementType == WinnerCertificateElementTypes.Text)
            {
                displayText = item.Text;
            }

            // Reapplies the picture size on every other change, to both the border and the image.
            if (item.ElementType == WinnerCertificateElementTypes.Picture)
            {
                border.Width = item.WidthInPixel;
                border.Height = item.HeightInPixel;
                var image = border.Child as Image;
                if (image != null)
                {
                    image.Width = item.WidthInPixel;
                    image.Height = item.HeightInPixel;
                }
            }

            if (textBlock != null)
            {
                textBlock.Text = displayText;
                textBlock.Background = Brushes.Transparent;
                textBlock.Foreground = new SolidColorBrush(item.Color);
                textBlock.FontFamily = item.FontFamily;
                textBlock.FontSize = item.FontSize;
                textBlock.FontWeight = FontWeight.FromOpenTypeWeight(item.FontWeight);
                textBlock.HorizontalAlignment = item.HorizontalAlignment;
                textBlock.VerticalAlignment = item.VerticalAlignment;
            }

            // As in CreateUiElement, only a positive rotation sets a transform.
            if (item.Rotation > 0)
            {
                border.LayoutTransform = new RotateTransform(item.Rotation);
            }

            // Same centring as in CreateUiElement: the element is pinned to the left margin and
            // the border is stretched between the margins.
            if (item.HorizontalAlignment == System.Windows.HorizontalAlignment.Center)
            {
                //innerer Rand = gesamt rand - rechter rand - linker rand
                double innerWidth = DesignerCanvas.Width - (viewModel.SelectedWinnerCertificateDefinition.RightMargin / 2.54 * 96d)
                    - (viewModel.SelectedWinnerCertificateDefinition.LeftMargin / 2.54 * 96d);
                double left = (viewModel.SelectedWinnerCertificateDefinition.LeftMargin / 2.54 * 96d);
                item.LeftInPixel = left;
                item.Left = viewModel.SelectedWinnerCertificateDefinition.LeftMargin;
                border.SetValue(WidthProperty, innerWidth);
                border.SetValue(Canvas.LeftProperty, left);
            }
        }
    }
}
