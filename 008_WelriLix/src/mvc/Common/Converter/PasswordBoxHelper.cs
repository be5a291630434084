/*
 * Lets the text of a PasswordBox take part in data binding through the attached Password property.
 * Setting Attach to true subscribes to PasswordChanged, which copies the box's text into Password,
 * and a Password change coming from the binding is written back into the box. The private
 * IsUpdating flag marks a copy coming from the box, so the change callback does not write that
 * same text back.
 */
using System.Windows;
using System.Windows.Controls;
namespace WelriLix.mvc.Common.Converter
{
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password",
                typeof (string), typeof (PasswordBoxHelper), new FrameworkPropertyMetadata(string.Empty,
                    OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof (bool), typeof (PasswordBoxHelper), new PropertyMetadata(false, Attach));

        private static readonly DependencyProperty IsUpdatingProperty =
           DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordBoxHelper));


        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // The handler is removed while Password is assigned so the assignment cannot raise
            // PasswordChanged and loop back. It is added again afterwards, which also subscribes a
            // box whose Attach was never set, once its Password first changes.
            passwordBox.PasswordChanged -= PasswordChanged;

            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // Attach does nothing on targets that are not a PasswordBox.
            if (passwordBox == null)
                return;

            // An old value of true removes the handler and a new value of true adds it, so
            // toggling Attach never leaves two subscriptions.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }
            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            PasswordBoxHelper.SetIsUpdating(passwordBox, true);
            PasswordBoxHelper.SetPassword(passwordBox, passwordBox.Password);
            PasswordBoxHelper.SetIsUpdating(passwordBox, false);
        }
    }

}
