using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Shows task dialogs defined in a dialog resource, filling the values of Dictionary into
    /// their texts.
    /// </summary>
    /// <remarks>
    /// The resource is XAML-shaped XML embedded as a plain resource (there is no WPF to compile
    /// it): a root whose child elements each carry an x:Key and the dialog's texts as attributes,
    /// with the buttons as child elements of a "Buttons" property element. A text may hold
    /// {Key} places for Dictionary values; a leading "{}" (the XAML escape) is dropped.
    /// </remarks>
    public abstract class TaskDlgUtil
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string ComponentMarker = ";component/";

        private XmlDocument m_dialogs;

        /// <param name="taskDialogsUri">The resource that defines the dialogs.</param>
        protected TaskDlgUtil(Uri taskDialogsUri)
        {
            TaskDialogsUri = taskDialogsUri;
        }

        protected Uri TaskDialogsUri { get; private set; }

        /// <summary>
        /// Values filled into the dialog texts by key, such as "ProductName".
        /// </summary>
        public Dictionary<string, string> Dictionary { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Shows the dialog of the key and returns the id of the button pressed.
        /// </summary>
        public int ShowTaskDialog(string taskDialogKey)
        {
            XmlElement definition = FindDialog(taskDialogKey);
            if (definition == null)
            {
                throw new ArgumentException("No task dialog " + taskDialogKey + " in " + TaskDialogsUri, nameof(taskDialogKey));
            }

            TaskDialog taskDialog = new TaskDialog
            {
                WindowTitle = GetText(definition, "WindowTitle"),
                MainInstruction = GetText(definition, "MainInstruction"),
                ContentText = GetText(definition, "ContentText"),
                ExpandedText = GetText(definition, "ExpandedText"),
                FooterText = GetText(definition, "FooterText"),
                Callback = InvokeCallback,
            };
            int defaultButton;
            if (int.TryParse(definition.GetAttribute("DefaultButton"), out defaultButton))
            {
                taskDialog.DefaultButton = defaultButton;
            }
            foreach (XmlElement property in definition.ChildNodes.OfType<XmlElement>())
            {
                if (!property.LocalName.EndsWith(".Buttons", StringComparison.Ordinal))
                {
                    continue;
                }
                foreach (XmlElement button in property.ChildNodes.OfType<XmlElement>())
                {
                    taskDialog.Buttons.Add(new TaskDialogButton(int.Parse(button.GetAttribute("Id")), GetText(button, "Text")));
                }
            }
            return taskDialog.Show(IntPtr.Zero);
        }

        /// <summary>
        /// Called by the dialog on its notifications; returns whether the dialog closes.
        /// </summary>
        protected abstract bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

        private bool InvokeCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData)
        {
            // A callback may call into Windows libraries (ResetSettingsTaskDlgUtil clears the
            // window icon through User32.dll) that Mono does not have; that only changes how the
            // dialog looks, so the dialog is shown as it is.
            try
            {
                return TaskDialogCallback(taskDialog, args, callbackData);
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }

        private XmlElement FindDialog(string taskDialogKey)
        {
            if (m_dialogs == null)
            {
                m_dialogs = LoadDialogs(TaskDialogsUri);
            }
            return m_dialogs.DocumentElement.ChildNodes.OfType<XmlElement>()
                .FirstOrDefault(e => e.GetAttribute("Key", XamlNamespace) == taskDialogKey);
        }

        /// <summary>
        /// Reads the resource a pack URI such as "/Assembly;component/Folder/File.xaml" names:
        /// the file is embedded in that assembly under its path, "Folder/File.xaml".
        /// </summary>
        private static XmlDocument LoadDialogs(Uri uri)
        {
            string path = uri.OriginalString.TrimStart('/');
            int marker = path.IndexOf(ComponentMarker, StringComparison.OrdinalIgnoreCase);
            if (marker < 0)
            {
                throw new ArgumentException("Not a component resource: " + uri, nameof(uri));
            }
            string assemblyName = path.Substring(0, marker);
            string resourceName = path.Substring(marker + ComponentMarker.Length);

            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.GetName().Name.Equals(assemblyName, StringComparison.OrdinalIgnoreCase))
                ?? Assembly.Load(assemblyName);
            string name = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.Equals(resourceName, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                throw new FileNotFoundException("No resource " + resourceName + " in " + assemblyName, resourceName);
            }

            XmlDocument document = new XmlDocument();
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                document.Load(stream);
            }
            return document;
        }

        private string GetText(XmlElement element, string attribute)
        {
            if (!element.HasAttribute(attribute))
            {
                return null;
            }
            string text = element.GetAttribute(attribute);
            if (text.StartsWith("{}", StringComparison.Ordinal))
            {
                text = text.Substring(2);
            }
            foreach (KeyValuePair<string, string> pair in Dictionary)
            {
                text = text.Replace("{" + pair.Key + "}", pair.Value);
            }
            return text;
        }
    }
}
