// Stand-in for MaterialDesignThemes.Wpf.Snackbar (not served here): shows the messages of its MessageQueue one
// after another, each for its duration, with the optional action button.

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Shows queued messages.
    /// </summary>
    public class Snackbar : ContentControl
    {
        /// <summary>The queue whose messages are shown.</summary>
        public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
            nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar),
            new PropertyMetadata(null, OnMessageQueueChanged));

        private readonly TextBlock _message = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private readonly Button _action = new Button { Margin = new Thickness(8, 0, 0, 0) };
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private SnackbarMessageQueueItem _current;

        /// <summary>
        /// Creates the snackbar, hidden until a message comes.
        /// </summary>
        public Snackbar()
        {
            // The stub builds its content in code and shows or hides itself by setting Visibility,
            // unlike MaterialDesignThemes, whose Snackbar takes its look from a template and shows
            // or hides a message through its IsActive property.
            var panel = new DockPanel();
            DockPanel.SetDock(_action, Dock.Right);
            panel.Children.Add(_action);
            panel.Children.Add(_message);
            Content = panel;
            Visibility = Visibility.Collapsed;
            _action.Click += (sender, args) =>
            {
                _current?.ActionHandler?.Invoke();
                ShowNext();
            };
            _timer.Tick += (sender, args) => ShowNext();
        }

        /// <summary>The queue whose messages are shown.</summary>
        public SnackbarMessageQueue MessageQueue
        {
            get => (SnackbarMessageQueue)GetValue(MessageQueueProperty);
            set => SetValue(MessageQueueProperty, value);
        }

        private static void OnMessageQueueChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var snackbar = (Snackbar)dependencyObject;
            if (e.OldValue is SnackbarMessageQueue oldQueue)
            {
                oldQueue.MessageEnqueued -= snackbar.OnMessageEnqueued;
            }

            if (e.NewValue is SnackbarMessageQueue newQueue)
            {
                newQueue.MessageEnqueued += snackbar.OnMessageEnqueued;
            }

            snackbar.ShowNext();
        }

        private void OnMessageEnqueued(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_current == null)
                {
                    ShowNext();
                }
            }));
        }

        private void ShowNext()
        {
            _timer.Stop();
            _current = null;
            if (MessageQueue == null || !MessageQueue.TryDequeue(out var item))
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            _current = item;
            _message.Text = item.Content?.ToString();
            _action.Content = item.ActionContent;
            _action.Visibility = item.ActionContent == null ? Visibility.Collapsed : Visibility.Visible;
            Visibility = Visibility.Visible;
            _timer.Interval = item.Duration > TimeSpan.Zero ? item.Duration : TimeSpan.FromSeconds(3);
            _timer.Start();
        }
    }
}
