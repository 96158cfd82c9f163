// Stand-in for the WPFLocalizeExtension library (not served by any registry here). It holds only what
// 004_LanvoNor uses: the current culture, the default provider and the provider contract that
// LanvoNor's ResourceEngine implements, and a Loc markup extension for XAML. A key's text is asked
// of the default provider in the current culture, and bound text is refreshed when the culture changes.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace WPFLocalizeExtension.Providers
{
    public delegate void ProviderChangedEventHandler(object sender, EventArgs e);
    public delegate void ProviderErrorEventHandler(object sender, ProviderErrorEventArgs args);
    public delegate void ValueChangedEventHandler(object sender, EventArgs e);

    public class ProviderErrorEventArgs : EventArgs
    {
        public ProviderErrorEventArgs(DependencyObject target, string key, string message)
        {
            Target = target;
            Key = key;
            Message = message;
        }

        public DependencyObject Target { get; private set; }
        public string Key { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>Gives the text of a key in a culture.</summary>
    public interface ILocalizationProvider
    {
        object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture);
        ObservableCollection<CultureInfo> AvailableCultures { get; }
        event ProviderChangedEventHandler ProviderChanged;
        event ProviderErrorEventHandler ProviderError;
        event ValueChangedEventHandler ValueChanged;
    }
}

namespace WPFLocalizeExtension.Engine
{
    using WPFLocalizeExtension.Providers;

    public class LocalizeDictionary : INotifyPropertyChanged
    {
        private static readonly LocalizeDictionary _instance = new LocalizeDictionary();
        private CultureInfo _culture = CultureInfo.CurrentUICulture;
        private ILocalizationProvider _defaultProvider;

        public static LocalizeDictionary Instance { get { return _instance; } }

        public event PropertyChangedEventHandler PropertyChanged;

        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                _culture = value ?? CultureInfo.InvariantCulture;
                Refresh();
            }
        }

        /// <summary>The target is ignored: one provider serves the whole application.</summary>
        public static void SetDefaultProvider(DependencyObject target, ILocalizationProvider provider)
        {
            _instance._defaultProvider = provider;
            _instance.Refresh();
        }

        /// <summary>The text of a key in the current culture, or null without a provider or text.</summary>
        public object this[string key]
        {
            get { return _defaultProvider == null ? null : _defaultProvider.GetLocalizedObject(key, null, _culture); }
        }

        private void Refresh()
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Culture"));
                handler(this, new PropertyChangedEventArgs(Binding.IndexerName));
            }
        }
    }
}

namespace WPFLocalizeExtension.Extensions
{
    using WPFLocalizeExtension.Engine;

    /// <summary>{lex:Loc KEY}: binds to the key's text, so it follows a change of culture.</summary>
    public class LocExtension : MarkupExtension
    {
        public LocExtension() { }
        public LocExtension(string key) { Key = key; }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var binding = new Binding("[" + Key + "]") { Source = LocalizeDictionary.Instance, Mode = BindingMode.OneWay };
            return binding.ProvideValue(serviceProvider);
        }
    }
}
