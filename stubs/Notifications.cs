// Stand-in for the toast notification toolkit and the notification centre: Show() opens a small
// top-most window with the toast's texts and one button per ToastButton; a click closes it and
// raises OnActivated with that button's arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public class ToastActivatedEventArgs
    {
        public string Argument { get; internal set; }
    }

    public static class ToastNotificationManagerCompat
    {
        public static event Action<ToastActivatedEventArgs> OnActivated;

        internal static void Activate(string argument)
        {
            OnActivated?.Invoke(new ToastActivatedEventArgs { Argument = argument });
        }
    }

    public class ToastArguments : Dictionary<string, string>
    {
        public static ToastArguments Parse(string toastArgumentsStr)
        {
            var arguments = new ToastArguments();
            foreach (string pair in toastArgumentsStr.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                // A pair without '=' throws here, whereas the toolkit accepts a key with no value.
                arguments[parts[0]] = parts[1];
            }
            return arguments;
        }

        public override string ToString()
        {
            return string.Join(";", this.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public class ToastButton
    {
        internal string Content { get; private set; }
        internal ToastArguments Arguments { get; } = new ToastArguments();

        public ToastButton SetContent(string content)
        {
            Content = content;
            return this;
        }

        public ToastButton AddArgument(string key, string value)
        {
            Arguments[key] = value;
            return this;
        }

        /// <summary>
        /// Does nothing here; the toolkit makes the button activate in the background.
        /// </summary>
        public ToastButton SetBackgroundActivation()
        {
            return this;
        }
    }

    public class ToastContentBuilder
    {
        private readonly List<string> texts = new List<string>();
        private readonly List<ToastButton> buttons = new List<ToastButton>();

        public ToastContentBuilder AddText(string text)
        {
            texts.Add(text);
            return this;
        }

        public ToastContentBuilder AddButton(ToastButton button)
        {
            buttons.Add(button);
            return this;
        }

        public void Show()
        {
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            var window = new Form { Text = texts.FirstOrDefault(), TopMost = true, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            panel.Controls.AddRange(texts.Select(text => new Label { Text = text, AutoSize = true }).ToArray());
            foreach (ToastButton button in buttons)
            {
                var control = new Button { Text = button.Content };
                control.Click += (sender, e) =>
                {
                    window.Close();
                    ToastNotificationManagerCompat.Activate(button.Arguments.ToString());
                };
                panel.Controls.Add(control);
            }
            window.Controls.Add(panel);
            window.Show();
        }
    }
}
