// Stand-in for MaterialDesignExtensions.Controls.Stepper (not served here): the wizard control that the launcher's
// roll-out kit wizard view uses. It holds the steps and the active step, and handles its routed commands
// ContinueCommand/BackCommand/CancelCommand (raised by the buttons inside it): it runs the bound navigation command
// first, then moves the active step forward or back; Continue goes on only while the bound continue command can
// execute. The content (the step's view and the buttons) comes from the view.

using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MaterialDesignExtensions.Model;

namespace MaterialDesignExtensions.Controls
{
    /// <summary>
    /// A wizard of steps, one of them active.
    /// </summary>
    public class Stepper : ContentControl
    {
        /// <summary>Moves to the next step.</summary>
        public static readonly RoutedCommand ContinueCommand = new RoutedCommand("Continue", typeof(Stepper));

        /// <summary>Moves to the previous step.</summary>
        public static readonly RoutedCommand BackCommand = new RoutedCommand("Back", typeof(Stepper));

        /// <summary>Cancels the wizard.</summary>
        public static readonly RoutedCommand CancelCommand = new RoutedCommand("Cancel", typeof(Stepper));

        /// <summary>The steps.</summary>
        public static readonly DependencyProperty StepsProperty = DependencyProperty.Register(
            nameof(Steps), typeof(IEnumerable), typeof(Stepper), new PropertyMetadata(null, OnStepsChanged));

        /// <summary>The active step.</summary>
        public static readonly DependencyProperty ActiveStepProperty = DependencyProperty.Register(
            nameof(ActiveStep), typeof(IStep), typeof(Stepper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>Run before moving to the next step.</summary>
        public static readonly DependencyProperty ContinueNavigationCommandProperty = DependencyProperty.Register(
            nameof(ContinueNavigationCommand), typeof(ICommand), typeof(Stepper));

        /// <summary>Run before moving to the previous step.</summary>
        public static readonly DependencyProperty BackNavigationCommandProperty = DependencyProperty.Register(
            nameof(BackNavigationCommand), typeof(ICommand), typeof(Stepper));

        /// <summary>Run on cancel.</summary>
        public static readonly DependencyProperty CancelNavigationCommandProperty = DependencyProperty.Register(
            nameof(CancelNavigationCommand), typeof(ICommand), typeof(Stepper));

        /// <summary>
        /// Handles the stepper's routed commands.
        /// </summary>
        public Stepper()
        {
            CommandBindings.Add(new CommandBinding(ContinueCommand, (sender, args) => Navigate(ContinueNavigationCommand, 1),
                (sender, args) => args.CanExecute = ContinueNavigationCommand?.CanExecute(null) ?? true));
            CommandBindings.Add(new CommandBinding(BackCommand, (sender, args) => Navigate(BackNavigationCommand, -1)));
            CommandBindings.Add(new CommandBinding(CancelCommand, (sender, args) => Navigate(CancelNavigationCommand, 0)));
        }

        /// <summary>Gets or sets the steps.</summary>
        public IEnumerable Steps
        {
            get => (IEnumerable)GetValue(StepsProperty);
            set => SetValue(StepsProperty, value);
        }

        /// <summary>Gets or sets the active step.</summary>
        public IStep ActiveStep
        {
            get => (IStep)GetValue(ActiveStepProperty);
            set => SetValue(ActiveStepProperty, value);
        }

        /// <summary>Gets or sets the command run before moving to the next step.</summary>
        public ICommand ContinueNavigationCommand
        {
            get => (ICommand)GetValue(ContinueNavigationCommandProperty);
            set => SetValue(ContinueNavigationCommandProperty, value);
        }

        /// <summary>Gets or sets the command run before moving to the previous step.</summary>
        public ICommand BackNavigationCommand
        {
            get => (ICommand)GetValue(BackNavigationCommandProperty);
            set => SetValue(BackNavigationCommandProperty, value);
        }

        /// <summary>Gets or sets the command run on cancel.</summary>
        public ICommand CancelNavigationCommand
        {
            get => (ICommand)GetValue(CancelNavigationCommandProperty);
            set => SetValue(CancelNavigationCommandProperty, value);
        }

        private static void OnStepsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Stepper)d).ActiveStep = (e.NewValue as IEnumerable)?.OfType<IStep>().FirstOrDefault();
        }

        private void Navigate(ICommand navigationCommand, int direction)
        {
            navigationCommand?.Execute(null);
            if (direction == 0 || Steps == null)
            {
                return;
            }

            var steps = Steps.OfType<IStep>().ToList();
            var index = steps.IndexOf(ActiveStep) + direction;
            if (index >= 0 && index < steps.Count)
            {
                ActiveStep = steps[index];
            }
        }
    }
}
