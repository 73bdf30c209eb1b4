/*
 * Help viewer built around the browser element. Setting HelpMainFileName resolves the name against
 * the executing assembly's directory, stores the resulting URI as the home page and navigates
 * there. The left button goes back a page and the top button returns to the home page.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Zalbezo.Common.WPF.HelpBrowser
{
    /// <summary>
    /// Interaction logic for NFBrowser.xaml
    /// </summary>
    public partial class NFBrowser : UserControl
    {
        private Uri _mainHelp;
        private String _helpMainFileName;

        public String HelpMainFileName
        {
            get { return _helpMainFileName; }
            set
            {
                _helpMainFileName = value;
                // The directory comes from the assembly's CodeBase; if either the CodeBase or its
                // directory is missing, the setter throws before navigating.
                var codebase = Assembly.GetExecutingAssembly().GetName().CodeBase;
                String executingPath;
                if (codebase != null)
                {
                    executingPath = Path.GetDirectoryName(codebase);
                }
                else
                {
                    throw new Exception("cant find assembly Location.");
                }
                if (executingPath == null)
                {
                    throw new Exception("cant find application Directory.");
                }
                // Path.Combine puts a relative name such as help/index.html beside the assembly,
                // while an absolute value replaces the directory entirely.
                var htmlFilePath = Path.Combine(executingPath, value);
                _mainHelp = new Uri(htmlFilePath);
                browser.Navigate(_mainHelp);
            }
        }


        public NFBrowser()
        {
            InitializeComponent();
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            // If GoBack throws, for example with no earlier page, the error is swallowed and the
            // button does nothing.
            try
            {
                browser.GoBack();
            }
            catch
            {
                // ignored
            }
        }

        private void TopButton_Click(object sender, RoutedEventArgs e)
        {
            // _mainHelp stays null until HelpMainFileName has been set.
            browser.Navigate(_mainHelp);
        }
    }
}
