/*
 * Shows one of four mutually exclusive areas (an action button, a text label, a progress display
 * or custom content) depending on an operation status, and binds the button to a command picked
 * from a list by that status. Changing CommandStatus or replacing CommandList both run
 * CommandStatusChanged. It first sets the four visibility properties, then, for Install, Open and
 * Update, copies the matching entry's display name and command into ButtonContent and the private
 * Command. The template raises the routed OnButtonCommand, which the constructor's binding routes
 * to that stored command.
 */
using TORBEDOR.Launcher.UI.Utils.Commands;
using TORBEDOR.Launcher.UI.Utils.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORBEDOR.Launcher.UI.Utils.Controls
{
    public class OperationControl : ContentControl
    {
        #region Dependency properties

        /// <summary>
        /// Static and shared by all instances; each instance handles it through its own
        /// CommandBinding, so the command runs on the control whose template raised it.
        /// </summary>
        public static readonly RoutedCommand OnButtonCommand  = new();
        /// <summary>
        /// Set only by SetButton; it is null when no list entry matched the status, and then
        /// pressing the button does nothing.
        /// </summary>
        private ICommand                    Command { get; set; }

        /// <summary>
        /// The change callback ignores the list values and replays CommandStatusChanged with the
        /// current status as both old and new value, so assigning a new list re-selects the button
        /// for the status already set. Adding or removing items in the existing collection does not
        /// raise this callback, because the property value itself stays the same.
        /// </summary>
        public static readonly DependencyProperty CommandListProperty
            = DependencyProperty.Register(
                "CommandList",
                typeof(System.Collections.ObjectModel.ObservableCollection<OperationCommand>),
                typeof(OperationControl),
                new PropertyMetadata(null, (d, e) => CommandStatusChanged(d, new DependencyPropertyChangedEventArgs(
                    CommandStatusProperty, ((OperationControl)d).CommandStatus, ((OperationControl)d).CommandStatus))));

        public System.Collections.ObjectModel.ObservableCollection<OperationCommand> CommandList
        {
            get => (System.Collections.ObjectModel.ObservableCollection<OperationCommand>)GetValue(CommandListProperty);
            set => SetValue(CommandListProperty, value);
        }

        /// <summary>
        /// Defaults to Unknown; WPF does not invoke the change callback for the default value, so
        /// until a status is first set the visibility properties keep their own registered
        /// defaults.
        /// </summary>
        public static readonly DependencyProperty CommandStatusProperty
            = DependencyProperty.Register(
                "CommandStatus",
                typeof(OperationStatusEnum),
                typeof(OperationControl),
                new FrameworkPropertyMetadata(
                    OperationStatusEnum.Unknown,
                    FrameworkPropertyMetadataOptions.None,
                    CommandStatusChanged));


        public OperationStatusEnum CommandStatus
        {
            get => (OperationStatusEnum)GetValue(CommandStatusProperty);
            set => SetValue(CommandStatusProperty, value);
        }

        #region Progress style properties

        /// <summary>
        /// Typed as byte, so the value stays within 0 to 255; the control neither scales nor clamps
        /// it.
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty
            = DependencyProperty.Register(
                "ProgressValue",
                typeof(byte),
                typeof(OperationControl),
                new PropertyMetadata((byte)0));

        public byte ProgressValue
        {
            get => (byte)GetValue(ProgressValueProperty);
            set => SetValue(ProgressValueProperty, value);
        }

        public static readonly DependencyProperty ProgressMessageProperty
            = DependencyProperty.Register(
                "ProgressMessage",
                typeof(string),
                typeof(OperationControl),
                new PropertyMetadata(string.Empty)
            );

        public string ProgressMessage
        {
            get => (string)GetValue(ProgressMessageProperty);
            set => SetValue(ProgressMessageProperty, value);
        }

        public static readonly DependencyProperty ProgressVisibilityProperty
            = DependencyProperty.Register(
                "ProgressVisibility",
                typeof(Visibility),
                typeof(OperationControl),
                new PropertyMetadata(Visibility.Visible));

        public Visibility ProgressVisibility
        {
            get => (Visibility)GetValue(ProgressVisibilityProperty);
            set => SetValue(ProgressVisibilityProperty, value);
        }

        public static readonly DependencyProperty IsIndeterminateProperty
    = DependencyProperty.Register(
        "IsIndeterminate",
        typeof(bool),
        typeof(OperationControl),
        new PropertyMetadata(false));

        public bool IsIndeterminate
        {
            get => (bool)GetValue(IsIndeterminateProperty);
            set => SetValue(IsIndeterminateProperty, value);
        }

        #endregion

        #region Button style properties

        public static readonly DependencyProperty ButtonContentProperty
            = DependencyProperty.Register(
                "ButtonContent",
                typeof(string),
                typeof(OperationControl),
                new PropertyMetadata(string.Empty)
            );
        public string ButtonContent
        {
            get => (string)GetValue(ButtonContentProperty);
            set => SetValue(ButtonContentProperty, value);
        }

        public static readonly DependencyProperty ButtonVisibilityProperty
            = DependencyProperty.Register(
                "ButtonVisibility",
                typeof(Visibility),
                typeof(OperationControl),
                new PropertyMetadata(Visibility.Visible));

        public Visibility ButtonVisibility
        {
            get => (Visibility)GetValue(ButtonVisibilityProperty);
            set => SetValue(ButtonVisibilityProperty, value);
        }

        public static readonly DependencyProperty ButtonIsEnabledProperty
            = DependencyProperty.Register(
                "ButtonIsEnabled",
                typeof(bool),
                typeof(OperationControl),
                new PropertyMetadata(true));

        public bool ButtonIsEnabled
        {
            get => (bool)GetValue(ButtonIsEnabledProperty);
            set => SetValue(ButtonIsEnabledProperty, value);
        }

        public static readonly DependencyProperty ButtonStyleProperty
            = DependencyProperty.Register(
                "ButtonStyle",
                typeof(Style),
                typeof(OperationControl),
                new PropertyMetadata(null)
            );

        public Style ButtonStyle
        {
            get => (Style)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        #endregion

        #region Label text properties

        public static readonly DependencyProperty TextLabelProperty
            = DependencyProperty.Register(
                "TextLabel",
                typeof(string),
                typeof(OperationControl),
                new PropertyMetadata(string.Empty)
            );
        public string TextLabel
        {
            get => (string)GetValue(TextLabelProperty);
            set => SetValue(TextLabelProperty, value);
        }

        public static readonly DependencyProperty TextLabelVisibilityProperty
            = DependencyProperty.Register(
                "TextLabelVisibility",
                typeof(Visibility),
                typeof(OperationControl),
                new PropertyMetadata(Visibility.Visible));

        public Visibility TextLabelVisibility
        {
            get => (Visibility)GetValue(TextLabelVisibilityProperty);
            set => SetValue(TextLabelVisibilityProperty, value);
        }

        #endregion

        #region Content properties

        /// <summary>
        /// Hidden by default, unlike the button, label and progress visibilities, which default to
        /// Visible.
        /// </summary>
        public static readonly DependencyProperty CustomContentVisibilityProperty
            = DependencyProperty.Register(
                "CustomContentVisibility",
                typeof(Visibility),
                typeof(OperationControl),
                new PropertyMetadata(Visibility.Hidden));

        public Visibility CustomContentVisibility
        {
            get => (Visibility)GetValue(CustomContentVisibilityProperty);
            set => SetValue(CustomContentVisibilityProperty, value);
        }

        #endregion
        #endregion
       
        static OperationControl()
        {
            // Makes WPF look up the default style, and with it the template, by the
            // OperationControl type key instead of the ContentControl one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OperationControl),
                new FrameworkPropertyMetadata(typeof(OperationControl)));
        }

        /// <summary>
        /// Constructor of this type, subscribes button command event to nested ControlTemplate
        /// </summary>
        public OperationControl()
        {
            // The binding is per instance so that OnButtonCommand raised inside this control's
            // template reaches this instance's handler.
            CommandBindings.Add(new CommandBinding(OnButtonCommand, ButtonCommandHandler));
        }

        /// <summary>
        /// The sender is the element holding the binding, this control, so the cast yields it; the
        /// stored command runs with a null parameter, and a null Command makes the press a no-op.
        /// </summary>
        private void ButtonCommandHandler(object sender, ExecutedRoutedEventArgs args)
        {
            (sender as OperationControl)?.Command?.Execute(null);
        }


        /// <summary>
        /// Used both as the CommandStatus callback and, through the CommandList callback, with
        /// NewValue equal to the current status; only NewValue is read.
        /// </summary>
        private static void CommandStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OperationControl operationControl = d as OperationControl;
            OperationStatusEnum status = (OperationStatusEnum)e.NewValue;
            
            // Visibility is applied even when CommandList is null or empty, so the button can be
            // shown with whatever content and command it last had.
            SetVisibility(operationControl, status);

            if (operationControl?.CommandList != null && operationControl.CommandList.Count > 0)
            {
                // For Wait, Progress, Custom and Unknown the button's content and command are left
                // untouched; only its visibility changes.
                if (status is OperationStatusEnum.Install or OperationStatusEnum.Open or OperationStatusEnum.Update)
                {
                    // The match is on the enum name as an exact, case-sensitive string: status
                    // Update picks the first entry whose Identifier is "Update", and later
                    // duplicates are ignored. With no match FirstOrDefault gives null and
                    // SetButton clears the button.
                    OperationCommand operationCommand = operationControl.CommandList.FirstOrDefault(x => x.Identifier.Equals(status.ToString()));
                    SetButton(operationControl, operationCommand);
                }
            }
        }

        private static void SetButton(OperationControl d, OperationCommand oc)
        {
            // A null entry sets both ButtonContent and Command to null; a blank display name has
            // already fallen back to the Identifier in OperationCommand.
            d.ButtonContent = oc?.DisplayName;
            d.Command = oc?.Command;
        }

        private static void SetVisibility(OperationControl d, OperationStatusEnum operationStatusEnum)
        {
            // Each of the seven statuses makes exactly one area visible: Open, Install and Update
            // the button; Wait and Unknown the label; Progress the progress display; Custom the
            // custom content. Hidden, not Collapsed, keeps the layout space of the hidden areas.
            d.ButtonVisibility = operationStatusEnum is OperationStatusEnum.Open or OperationStatusEnum.Install or OperationStatusEnum.Update ? Visibility.Visible : Visibility.Hidden;
            d.TextLabelVisibility = operationStatusEnum is OperationStatusEnum.Wait or OperationStatusEnum.Unknown ? Visibility.Visible : Visibility.Hidden;
            d.ProgressVisibility = operationStatusEnum == OperationStatusEnum.Progress ? Visibility.Visible : Visibility.Hidden;
            d.CustomContentVisibility = operationStatusEnum == OperationStatusEnum.Custom ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
