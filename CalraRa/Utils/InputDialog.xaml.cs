/*
 * Modal prompt showing a question with either a text box or, for passwords, a password box. The OK
 * button sets DialogResult to true, which closes a window opened with ShowDialog, and the caller
 * then reads Answer or Password.
 */
using System.Windows;

namespace CalraRa.Utils
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog : Window
    {
        public InputDialog(string question, string defaultAnswer = "", bool isPassword = false)
        {
            InitializeComponent();
            lblQuestion.Content = question;
            txtAnswer.Text = defaultAnswer;

            // The unused box is only hidden, so Answer still returns defaultAnswer in password
            // mode.
            passwordBox.Visibility = isPassword ? Visibility.Visible : Visibility.Hidden;
            txtAnswer.Visibility = !isPassword ? Visibility.Visible : Visibility.Hidden;
        }
        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            // Focus goes to whichever input is visible.
            if (passwordBox.Visibility == Visibility.Visible)
            {
                passwordBox.Focus();
                return;
            }
            // Selecting the default answer lets typing replace it.
            txtAnswer.SelectAll();
            txtAnswer.Focus();
        }
        public string Answer
        {
            get { return txtAnswer.Text; }
        }
        public string Password
        {
            get { return passwordBox.Password; }
        }
    }
}
