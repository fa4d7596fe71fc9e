// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Framework.Contracts): the base classes of modules, buttons and dock panes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ArcGIS.Desktop.Framework.Contracts
{
    /// <summary>
    /// Base of an add-in's module; created once from Config.daml.
    /// </summary>
    public abstract class Module
    {
        /// <summary>The id from Config.daml.</summary>
        public string ID { get; internal set; }

        /// <summary>Called once after the module is created.</summary>
        protected virtual bool Initialize() => true;

        protected virtual bool CanUnload() => true;

        internal bool RunInitialize() => Initialize();
    }

    /// <summary>
    /// Base of a ribbon button.
    /// </summary>
    public abstract class Button
    {
        public bool Enabled { get; set; } = true;

        public bool IsChecked { get; set; }

        protected virtual void OnClick()
        {
        }

        /// <summary>Called before the button is shown or clicked, to refresh its state.</summary>
        protected virtual void OnUpdate()
        {
        }

        internal bool Execute()
        {
            OnUpdate();
            if (Enabled)
            {
                OnClick();
            }

            return Enabled;
        }
    }

    /// <summary>
    /// Base of a dock pane's view model.
    /// </summary>
    public abstract class DockPane : INotifyPropertyChanged
    {
        private bool _isVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Stand-in only: raised on the UI thread each time the pane shows its content, like WPF's Loaded.</summary>
        public event EventHandler ContentLoaded;

        /// <summary>
        /// Stand-in only: creates the pane's content on first activation, given the view model (the
        /// content's data context). The content class in Config.daml is a WPF view, which cannot
        /// load here.
        /// </summary>
        public static Func<DockPane, object> ContentFactory { get; set; }

        /// <summary>The id from Config.daml.</summary>
        public string ID { get; internal set; }

        /// <summary>Stand-in only: the content made by ContentFactory, or null before the first activation.</summary>
        public object Content { get; private set; }

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value, () => IsVisible);
        }

        /// <summary>
        /// Shows the pane; on the first activation its content is created. The content is loaded
        /// each time a hidden pane is shown, as WPF raises Loaded again.
        /// </summary>
        public void Activate()
        {
            if (Content == null && ContentFactory != null)
            {
                Content = ContentFactory(this);
            }

            if (!IsVisible && Content != null)
            {
                UiThread.Post(() => ContentLoaded?.Invoke(this, EventArgs.Empty));
            }

            IsVisible = true;
        }

        public void Hide()
        {
            if (IsVisible)
            {
                IsVisible = false;
                OnHidden();
            }
        }

        protected virtual void OnHidden()
        {
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged with the property's name when the value changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Expression<Func<T>> property)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression) property.Body).Member.Name));
            return true;
        }
    }
}
