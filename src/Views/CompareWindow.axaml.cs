/*
 * Code-behind for a window that compares two images, passing keys, wheel zoom and drags of a split
 * handle to a CompareViewModel. Dragging turns the pointer's x position into a split ratio, stores
 * it in the view model's SplitPosition, moves the handle and clips the top image at the split
 * line. When SplitPosition changes outside a drag, OnVmPropertyChanged places the handle and clip
 * in the same way. The _isDraggingSplit flag is shared by the pointer handlers and the property
 * handler. The view model is disposed when the window closes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using StartTooler.ViewModels;
using System;
using System.ComponentModel;

namespace StartTooler.Views
{
    public partial class CompareWindow : Window
    {
        /// <summary>
        /// Set from a press on the handle in split mode until its release. While it is set,
        /// OnVmPropertyChanged skips its work, because UpdateSplitFromPointer already moves the
        /// handle and clip itself.
        /// </summary>
        private bool _isDraggingSplit;

        public CompareWindow()
        {
            InitializeComponent();
            Closed += OnClosed;
            // Also on the way down: a focused toolbar button would take Space before it bubbles up here,
            // and would take Space's key-up as a click.
            AddHandler(KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
            AddHandler(KeyUpEvent, (_, e) => e.Handled |= e.Key == Key.Space, RoutingStrategies.Tunnel);
            // The split grid is laid out only once it is shown: place the line and the clip then.
            SplitContainer.SizeChanged += (_, _) => OnVmPropertyChanged(DataContext, new PropertyChangedEventArgs(nameof(CompareViewModel.SplitPosition)));
            // Photo A's width and left edge change with its shape when the photos are swapped.
            FileAOverlay.SizeChanged += (_, _) => UpdateOverlayClip(SplitContainer.Bounds.Width);
        }

        /// <summary>
        /// Only a CompareViewModel DataContext is disposed; any other value is left as it is.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            if (DataContext is CompareViewModel vm)
            {
                vm.Dispose();
            }
        }

        /// <summary>
        /// Any key not matched below stays unhandled and keeps routing. Plain 0 and 9 without Ctrl
        /// also stay unhandled.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (DataContext is not CompareViewModel vm) return;

            var ctrl = (e.KeyModifiers & KeyModifiers.Control) != 0;

            switch (e.Key)
            {
                case Key.D1:
                    vm.SetModeSideBySideCommand.Execute(null);
                    e.Handled = true;
                    break;
                case Key.D2:
                    vm.SetModeSplitCommand.Execute(null);
                    e.Handled = true;
                    break;
                case Key.D3:
                    vm.SetModeBlinkCommand.Execute(null);
                    e.Handled = true;
                    break;
                case Key.Space:
                    vm.ToggleBlinkCommand.Execute(null);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    Close();
                    e.Handled = true;
                    break;
                case Key.D0 when ctrl:
                    vm.ZoomResetCommand.Execute(null);
                    e.Handled = true;
                    break;
                case Key.D9 when ctrl:
                    vm.ZoomFitCommand.Execute(null);
                    e.Handled = true;
                    break;
            }
        }

        private void OnImageWheelChanged(object sender, PointerWheelEventArgs e)
        {
            if (DataContext is not CompareViewModel vm) return;
            // Only the sign of the vertical delta is passed. A zero Y delta, such as a purely
            // sideways scroll, counts as -1.
            var direction = e.Delta.Y > 0 ? 1 : -1;
            vm.ZoomByWheel(direction);
            e.Handled = true;
        }

        private void OnSplitSliderPressed(object sender, PointerPressedEventArgs e)
        {
            if (DataContext is not CompareViewModel vm) return;
            // Outside split mode a press starts no drag and takes no pointer capture.
            if (!vm.IsSplit) return;

            _isDraggingSplit = true;
            // Capture keeps move and release events coming to this handler after the pointer
            // leaves the narrow handle.
            e.Pointer.Capture(sender as Border);
            UpdateSplitFromPointer(e, vm);
            e.Handled = true;
        }

        private void OnSplitSliderMoved(object sender, PointerEventArgs e)
        {
            if (!_isDraggingSplit) return;
            if (DataContext is not CompareViewModel vm) return;

            UpdateSplitFromPointer(e, vm);
            e.Handled = true;
        }

        private void OnSplitSliderReleased(object sender, PointerReleasedEventArgs e)
        {
            if (!_isDraggingSplit) return;
            _isDraggingSplit = false;
            // Releasing capture lets other controls get pointer events again.
            e.Pointer.Capture(null);
            e.Handled = true;
        }

        private void UpdateSplitFromPointer(PointerEventArgs e, CompareViewModel vm)
        {
            if (SplitContainer == null) return;

            var position = e.GetPosition(SplitContainer);
            var containerWidth = SplitContainer.Bounds.Width;
            if (containerWidth <= 0) return;

            // For example, x = 30 in a 1000-wide container gives 0.03, which is clamped to 0.05. A
            // 10-wide handle then gets a left margin of 50 - 5 = 45, which centres it on the line.
            var ratio = position.X / containerWidth;
            vm.SplitPosition = Math.Clamp(ratio, 0.05, 0.95);

            var sliderLeft = vm.SplitPosition * containerWidth - SplitSlider.Bounds.Width / 2;
            SplitSlider.Margin = new Thickness(sliderLeft, 0, 0, 0);

            UpdateOverlayClip(containerWidth);
        }

        private void UpdateOverlayClip(double width)
        {
            if (DataContext is not CompareViewModel vm) return;
            if (SplitContainer == null || FileAOverlay == null) return;

            var containerHeight = SplitContainer.Bounds.Height;
            // Before layout the bounds are zero, so no clip is set until the SizeChanged handlers
            // call this again.
            if (width <= 0 || containerHeight <= 0) return;

            // For example, width 800 at split 0.5 gives splitX 400. If the overlay starts at X
            // 100, the clip is 300 wide. A split left of the image's edge gives a zero width,
            // which hides the image entirely.
            var splitX = vm.SplitPosition * width;
            // Photo A is clipped to the left of the split so photo B shows through on the right. The
            // clip is in the image's own coordinates, which start where the centred image does.
            FileAOverlay.Clip = new RectangleGeometry(new Rect(0, 0, Math.Max(0, splitX - FileAOverlay.Bounds.X), containerHeight));
        }

        protected override void OnSizeChanged(SizeChangedEventArgs e)
        {
            base.OnSizeChanged(e);
            if (SplitContainer != null)
            {
                // A window resize changes the container width, so the clip is rebuilt from the
                // stored ratio rather than from pixels.
                UpdateOverlayClip(SplitContainer.Bounds.Width);
            }
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            if (DataContext is CompareViewModel vm)
            {
                // The window then follows SplitPosition changes made outside a drag, such as those
                // from commands.
                vm.PropertyChanged += OnVmPropertyChanged;
            }
        }

        private void OnVmPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored here.
            if (e.PropertyName == nameof(CompareViewModel.SplitPosition) && !_isDraggingSplit)
            {
                if (SplitContainer != null)
                {
                    UpdateOverlayClip(SplitContainer.Bounds.Width);
                    if (DataContext is CompareViewModel vm)
                    {
                        // This uses the same centring formula as UpdateSplitFromPointer, so a drag
                        // and a change made in the view model leave the handle in the same place.
                        var sliderLeft = vm.SplitPosition * SplitContainer.Bounds.Width - SplitSlider.Bounds.Width / 2;
                        SplitSlider.Margin = new Thickness(sliderLeft, 0, 0, 0);
                    }
                }
            }
        }
    }
}
