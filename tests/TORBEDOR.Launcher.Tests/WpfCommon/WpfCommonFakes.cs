/*
 * Test doubles for the view model tests: a dialog handler that records requests instead of showing
 * WPF dialogs, a shell and a page built on the real base classes, a thread-safe event collector, a
 * self-deleting temporary directory and a polling wait. Events published with
 * PublishOnUIThreadAsync arrive on another thread, so tests read Collector snapshots and poll with
 * Wait.Until instead of checking right after publishing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Enums;
using TORBEDOR.Wpf.Common.UI.Validations;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;

namespace TORBEDOR.Launcher.Tests.WpfCommon
{
    /// <summary>
    /// Records the dialogs asked for and answers questions with <see cref="Answer" /> (no WPF).
    /// </summary>
    public class RecordingDialogHandler : IDialogHandler
    {
        /// <summary>
        /// Typed object to match the task ShowDialogWithResult returns; true accepts confirmation
        /// prompts and false declines them.
        /// </summary>
        public object Answer { get; set; } = true;

        /// <summary>
        /// Entries read "title|message|button" for plain dialogs and "title|message" for questions.
        /// </summary>
        public List<string> Shown { get; } = new List<string>();

        public string DialogIdentifier => "ShellViewDialog";

        public void ShowDialog(string message, string title = "", string buttonContent = "OK")
        {
            Shown.Add($"{title}|{message}|{buttonContent}");
        }

        public Task<object> ShowDialogWithResult(string message, string yesButtonContent = "YES",
            string cancelButtonContent = "NO", string title = "")
        {
            Shown.Add($"{title}|{message}");
            // Returned as an already finished task, so the caller never has to wait for an answer.
            return Task.FromResult(Answer);
        }

        public Task<DialogResultEnum> ShowDialogWithMultipleResults(string message,
            string firstAnswerButtonContent = "YES", string secondAnswerButtonContent = "DOWORK",
            string cancelButtonContent = "NO", string title = "")
        {
            // Always answers Cancel and records nothing.
            return Task.FromResult(DialogResultEnum.Cancel);
        }
    }

    /// <summary>The shell as TORBEDOR.Launcher.UI derives it, without its own pages.</summary>
    public class TestShell : ShellViewModelBase
    {
        public TestShell(IEventAggregator eventAggregator, IDialogHandler dialogHandler)
            : base(eventAggregator, new ValidationService(), dialogHandler, null)
        {
        }
    }

    /// <summary>A page that counts its refreshes.</summary>
    public class TestPage : ViewModelBase
    {
        public TestPage(IEventAggregator eventAggregator)
            : base(eventAggregator, new ValidationService(), new RecordingDialogHandler(), null)
        {
        }

        public int Refreshed { get; private set; }

        public override void RefreshData()
        {
            // Counted so that tests can assert how many times opening a page refreshed it.
            Refreshed++;
        }
    }

    /// <summary>Collects every message of one type published on an aggregator.</summary>
    public class Collector<T> : IHandle<T>
    {
        /// <summary>
        /// Guarded by its own lock because handlers run on a pool thread while the test thread
        /// reads.
        /// </summary>
        private readonly List<T> _messages = new List<T>();

        public Collector(IEventAggregator eventAggregator)
        {
            // Subscribes in the constructor so messages published right after construction are
            // caught.
            eventAggregator.Subscribe(this);
        }

        public List<T> Messages
        {
            get
            {
                lock (_messages)
                {
                    // Copies the list under the lock so the caller can enumerate it while more
                    // messages arrive.
                    return new List<T>(_messages);
                }
            }
        }

        public Task HandleAsync(T message, CancellationToken cancellationToken)
        {
            lock (_messages)
            {
                _messages.Add(message);
            }

            return Task.CompletedTask;
        }
    }

    public sealed class TempDir : IDisposable
    {
        public TempDir()
        {
            // The GUID suffix keeps tests that run in parallel from sharing a directory.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wpfcommon-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public void Dispose()
        {
            try
            {
                // Deletes recursively; an IOException, such as one from a file still open, is
                // ignored so that cleanup never fails a test.
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }

    public static class Wait
    {
        /// <summary>Caliburn's default platform delivers PublishOnUIThreadAsync on a pool thread: wait for it.</summary>
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            // Returns false once the timeout passes without the condition holding; the default
            // timeout is 10 seconds.
            return SpinWait.SpinUntil(condition, milliseconds);
        }
    }
}
