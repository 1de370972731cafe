/*
 * Attached properties that mirror a PasswordBox's password into a bindable attached Password
 * property and limit which characters it may contain. Setting Attach to true subscribes to
 * PasswordChanged; each change removes rejected characters according to FilterType and copies the
 * result into the attached Password. A change of the attached Password, for example from a
 * binding, is written back into the box unless it came from PasswordChanged itself, which the
 * private IsUpdating flag marks. FilterType 1, the default, allows printable ASCII without space,
 * 2 allows letters, digits and a small set of symbols, and other values apply no filter.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 不允许输入非法字符
    /// </summary>
    public class PasswordBoxHelper
    {
        /// <summary>
        /// Filter type 2: letters, digits and the symbols ~ ! @ # $ % ^ &amp; * _ - + =, so for
        /// example '.' or a space is rejected.
        /// </summary>
        private static Regex newRegex = new Regex(@"^[A-Za-z0-9~!@#$%^&*_\-+=]*$", RegexOptions.None, TimeSpan.FromSeconds(1));
        /// <summary>
        /// Filter type 1: characters 0x21 to 0x7E, which already include letters and digits, so
        /// every printable ASCII character except space passes.
        /// </summary>
        private static Regex regex = new Regex(@"^[a-zA-Z0-9\x21-\x7e]*$", RegexOptions.None, TimeSpan.FromSeconds(1));

        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached(
                "Password",
                typeof(string),
                typeof(PasswordBoxHelper),
                new PropertyMetadata(OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached(
                "Attach",
                typeof(bool),
                typeof(PasswordBoxHelper),
                new PropertyMetadata(false, AttachPropertyChanged));

        /// <summary>
        /// Set only while PasswordChanged copies the box's text into Password, so
        /// OnPasswordPropertyChanged does not assign that same text back into the box.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordBoxHelper));

        /// <summary>
        /// The default 1 selects the printable ASCII filter when no FilterType is set.
        /// </summary>
        public static readonly DependencyProperty FilterTypeProperty =
        DependencyProperty.RegisterAttached("FilterType", typeof(int), typeof(PasswordBoxHelper),
            new PropertyMetadata(1, FilterTypePropertyChanged));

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
        private static int GetFilterType(DependencyObject dp)
        {
            return (int)dp.GetValue(FilterTypeProperty);
        }

        public static void SetFilterType(DependencyObject dp, int value)
        {
            dp.SetValue(FilterTypeProperty, value);
        }

        /// <summary>
        /// Each character of the new value is tested alone against the pattern; under filter 1 or 2
        /// one rejected character puts the old value back into the box and stops, e.g. "ab c" under
        /// filter 1 leaves the box at its previous password.
        /// </summary>
        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            int filterType = GetFilterType(passwordBox);

            switch (filterType)
            {
                // Filter 0, like any value without its own case, copies the new value into the box
                // unchanged.
                case 0:
                    if (!GetIsUpdating(passwordBox))
                        passwordBox.Password = (string)e.NewValue;
                    break;
                case 1:
                    if (e.NewValue != null)
                        //原始过滤，只允许字母、数字和可见ASCII字符
                        foreach (char item in e.NewValue.ToString().ToList())
                        {
                            if (!regex.IsTryMatch(item.ToString()))
                            {
                                passwordBox.Password = (string)e.OldValue;
                                return;
                            }
                        }
                    if (!GetIsUpdating(passwordBox))
                        passwordBox.Password = (string)e.NewValue;
                    break;
                case 2:
                    if (e.NewValue != null)
                        //允许字母数字+特殊字符
                        foreach (char item in e.NewValue.ToString().ToList())
                        {
                            if (!newRegex.IsTryMatch(item.ToString()))
                            {
                                passwordBox.Password = (string)e.OldValue;
                                return;
                            }
                        }
                    if (!GetIsUpdating(passwordBox))
                        passwordBox.Password = (string)e.NewValue;
                    break;
                default:
                    if (!GetIsUpdating(passwordBox))
                        passwordBox.Password = (string)e.NewValue;
                    break;

            }
        }


        private static void AttachPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            if (passwordBox == null)
            {
                return;
            }

            // Removing the old handler before adding the new one means turning Attach off detaches
            // the handler that turning it on added.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void FilterTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetFilterType(d as PasswordBox, (int)e.NewValue);
        }

        // 密码变更时过滤非法字符并同步密码
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            SetIsUpdating(passwordBox, true);

            // The loop walks this copy, so removing characters from the box during the loop does
            // not change what is iterated; Replace drops every occurrence of a rejected character
            // at once, e.g. "a b c" under filter 1 becomes "abc" at the first space.
            List<char> list = passwordBox.Password.ToList();

            int filterType = GetFilterType(passwordBox);

            switch (filterType)
            {
                case 1:
                    //原始过滤，只允许字母、数字和可见ASCII字符
                    foreach (char item in list)
                    {
                        if (!regex.IsTryMatch(item.ToString()))
                        {
                            passwordBox.Password = passwordBox.Password.Replace(item.ToString(), string.Empty);
                        }
                    }
                    break;
                case 2:
                    //允许字母数字+特殊字符
                    foreach (char item in list)
                    {
                        if (!newRegex.IsTryMatch(item.ToString()))
                        {
                            passwordBox.Password = passwordBox.Password.Replace(item.ToString(), string.Empty);
                        }
                    }
                    break;
                default:
                    break;
            }

            // Copies the filtered text into the attached Password while IsUpdating is still true,
            // then clears the flag so later outside assignments reach the box again.
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
