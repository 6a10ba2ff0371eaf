// Stand-in for MaterialDesignThemes.Wpf.DialogHost (not served here): a host control that shows one dialog at a
// time over its content. Show opens the dialog in the loaded host with the given identifier and completes when
// CloseDialogCommand reaches the host, with the command parameter as the result.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Shows dialog content over its own content.
    /// </summary>
    public class DialogHost : ContentControl
    {
        /// <summary>
        /// Closes the open dialog of the host it is routed to; the parameter becomes the dialog's result.
        /// </summary>
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand("CloseDialog", typeof(DialogHost));

        /// <summary>The identifier that Show looks the host up by.</summary>
        public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
            nameof(Identifier), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        /// <summary>The content of the open dialog.</summary>
        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        /// <summary>Whether a dialog is open.</summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(DialogHost), new PropertyMetadata(false));

        private static readonly List<DialogHost> LoadedInstances = new List<DialogHost>();

        private TaskCompletionSource<object> _dialogTaskCompletionSource;
        private DialogClosingEventHandler _closingEventHandler;
        private DialogSession _session;

        /// <summary>
        /// Creates the host with its template and the close command binding.
        /// </summary>
        public DialogHost()
        {
            Template = CreateTemplate();
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (sender, args) => Close(args.Parameter),
                (sender, args) => args.CanExecute = IsOpen));
            Loaded += (sender, args) => LoadedInstances.Add(this);
            Unloaded += (sender, args) => LoadedInstances.Remove(this);
        }

        /// <summary>The identifier that Show looks the host up by.</summary>
        public object Identifier
        {
            get => GetValue(IdentifierProperty);
            set => SetValue(IdentifierProperty, value);
        }

        /// <summary>The content of the open dialog.</summary>
        public object DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        /// <summary>Whether a dialog is open.</summary>
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// Shows content as a dialog in the loaded host with the identifier.
        /// </summary>
        /// <param name="content">The dialog content.</param>
        /// <param name="dialogIdentifier">The host identifier.</param>
        /// <returns>The parameter the dialog was closed with.</returns>
        public static Task<object> Show(object content, object dialogIdentifier)
        {
            return Show(content, dialogIdentifier, null);
        }

        /// <summary>
        /// Shows content as a dialog in the loaded host with the identifier; the handler runs as the dialog closes.
        /// </summary>
        /// <param name="content">The dialog content.</param>
        /// <param name="dialogIdentifier">The host identifier.</param>
        /// <param name="closingEventHandler">Called as the dialog closes.</param>
        /// <returns>The parameter the dialog was closed with.</returns>
        public static Task<object> Show(object content, object dialogIdentifier,
            DialogClosingEventHandler closingEventHandler)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            var hosts = LoadedInstances.Where(x => Equals(x.Identifier, dialogIdentifier)).ToList();
            if (hosts.Count == 0)
            {
                throw new InvalidOperationException("No loaded DialogHost has the Identifier " + dialogIdentifier + ".");
            }

            if (hosts.Count > 1)
            {
                throw new InvalidOperationException("Several loaded DialogHosts have the Identifier "
                                                    + dialogIdentifier + ".");
            }

            return hosts[0].ShowInternal(content, closingEventHandler);
        }

        private Task<object> ShowInternal(object content, DialogClosingEventHandler closingEventHandler)
        {
            if (IsOpen)
            {
                throw new InvalidOperationException("DialogHost is already open.");
            }

            _dialogTaskCompletionSource = new TaskCompletionSource<object>();
            _closingEventHandler = closingEventHandler;
            _session = new DialogSession(content);
            DialogContent = content;
            IsOpen = true;
            CommandManager.InvalidateRequerySuggested();

            return _dialogTaskCompletionSource.Task;
        }

        private void Close(object parameter)
        {
            if (!IsOpen)
            {
                return;
            }

            var closingEventArgs = new DialogClosingEventArgs(_session, parameter);
            _closingEventHandler?.Invoke(this, closingEventArgs);
            if (closingEventArgs.IsCancelled)
            {
                return;
            }

            IsOpen = false;
            DialogContent = null;
            _closingEventHandler = null;
            var completionSource = _dialogTaskCompletionSource;
            _dialogTaskCompletionSource = null;
            completionSource?.TrySetResult(parameter);
        }

        private static ControlTemplate CreateTemplate()
        {
            var grid = new FrameworkElementFactory(typeof(Grid));

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty,
                new Binding(nameof(Content)) { RelativeSource = RelativeSource.TemplatedParent });
            grid.AppendChild(content);

            var overlay = new FrameworkElementFactory(typeof(Grid));
            overlay.SetValue(Panel.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            overlay.SetBinding(VisibilityProperty, new Binding(nameof(IsOpen))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            var dialog = new FrameworkElementFactory(typeof(Border));
            dialog.SetValue(Border.BackgroundProperty, Brushes.White);
            dialog.SetValue(Border.PaddingProperty, new Thickness(16));
            dialog.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            dialog.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var dialogContent = new FrameworkElementFactory(typeof(ContentPresenter));
            dialogContent.SetBinding(ContentPresenter.ContentProperty,
                new Binding(nameof(DialogContent)) { RelativeSource = RelativeSource.TemplatedParent });
            dialog.AppendChild(dialogContent);
            overlay.AppendChild(dialog);
            grid.AppendChild(overlay);

            return new ControlTemplate(typeof(DialogHost)) { VisualTree = grid };
        }
    }

    /// <summary>
    /// The open dialog.
    /// </summary>
    public class DialogSession
    {
        internal DialogSession(object content)
        {
            Content = content;
        }

        /// <summary>The dialog content.</summary>
        public object Content { get; }
    }

    /// <summary>
    /// Called as a dialog closes.
    /// </summary>
    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    /// <summary>
    /// Data of a closing dialog.
    /// </summary>
    public class DialogClosingEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data.
        /// </summary>
        public DialogClosingEventArgs(DialogSession session, object parameter)
        {
            Session = session;
            Parameter = parameter;
        }

        /// <summary>The closing dialog.</summary>
        public DialogSession Session { get; }

        /// <summary>The parameter the dialog closes with.</summary>
        public object Parameter { get; }

        /// <summary>Whether the close was cancelled.</summary>
        public bool IsCancelled { get; private set; }

        /// <summary>Keeps the dialog open.</summary>
        public void Cancel()
        {
            IsCancelled = true;
        }
    }
}
