// Stand-in for Prism.Wpf and Prism.Unity.Wpf, which the NuGet registry here does not serve: only
// the members that LorreVel calls, written from its callers. The container hands on to Unity.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;
using Unity;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]

namespace Prism.Unity
{
    public class UnityContainerExtension : IContainerProvider, IContainerRegistry
    {
        private readonly IUnityContainer container = new UnityContainer();

        public object Resolve(Type type, string name = null) => this.container.Resolve(type, name);

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            this.container.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            this.container.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            this.container.RegisterType(from, to, name);
            return this;
        }
    }

    public abstract class PrismApplication : Application
    {
        private readonly UnityContainerExtension container = new UnityContainerExtension();

        protected IContainerProvider Container => this.container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            this.container.RegisterInstance(typeof(IContainerProvider), this.container)
                .RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator))
                .RegisterSingleton(typeof(IRegionManager), typeof(RegionManager))
                .RegisterSingleton(typeof(IDialogService), typeof(DialogService));
            this.RegisterTypes(this.container);
            this.container.RegisterInstance(typeof(IModuleCatalog), this.CreateModuleCatalog());
            this.MainWindow = this.CreateShell();
            this.InitializeModules();
            this.OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract IModuleCatalog CreateModuleCatalog();

        protected abstract Window CreateShell();

        protected virtual void InitializeModules()
        {
            foreach (var moduleType in this.Container.Resolve<IModuleCatalog>().Modules)
            {
                var module = (IModule)this.container.Resolve(moduleType);
                module.RegisterTypes(this.container);
                module.OnInitialized(this.container);
            }
        }

        /// <summary>
        /// A null MainWindow throws here; Prism's OnInitialized shows the shell only when it is a
        /// Window.
        /// </summary>
        protected virtual void OnInitialized() => this.MainWindow.Show();
    }
}

namespace Prism.Modularity
{
    /// <summary>
    /// The "modules" section of App.config (a NameValueSectionHandler): each value is a module's
    /// assembly-qualified type name. An absent or empty section is no modules.
    /// </summary>
    public class ConfigurationModuleCatalog : IModuleCatalog
    {
        /// <summary>
        /// Prism's own catalog reads a section of module elements and orders modules by their
        /// dependencies. This one reads name/value pairs and keeps their order, and Type.GetType
        /// throws on a name it cannot load.
        /// </summary>
        public IEnumerable<Type> Modules =>
            ConfigurationManager.GetSection("modules") is NameValueCollection section
                ? section.AllKeys.Select(key => Type.GetType(section[key], true))
                : Enumerable.Empty<Type>();
    }
}

namespace Prism.Regions
{
    public interface IRegion
    {
        void Add(object view);
    }

    public interface IRegionManager
    {
        IDictionary<string, IRegion> Regions { get; }
    }

    public class RegionManager : IRegionManager
    {
        private static readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

        /// <summary>
        /// Only an ItemsControl can host a region here; any other element throws
        /// InvalidCastException. A later region of the same name replaces the earlier one in a
        /// dictionary shared by all RegionManagers. Prism adapts ContentControl and Selector too,
        /// and rejects a duplicate name.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager),
            new PropertyMetadata(null, (target, e) => regions[(string)e.NewValue] = new ItemsControlRegion((ItemsControl)target)));

        public IDictionary<string, IRegion> Regions => regions;

        public static string GetRegionName(DependencyObject target) => (string)target.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject target, string value) => target.SetValue(RegionNameProperty, value);

        private class ItemsControlRegion : IRegion
        {
            private readonly ItemsControl host;

            public ItemsControlRegion(ItemsControl host) => this.host = host;

            public void Add(object view) => this.host.Items.Add(view);
        }
    }
}

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Only None and OK exist here; Prism's ButtonResult also has Cancel, Yes, No and others.
    /// </summary>
    public enum ButtonResult
    {
        None,
        OK
    }

    public interface IDialogParameters
    {
        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string key, object value) => this.values[key] = value;

        public T GetValue<T>(string key) => this.values.TryGetValue(key, out var value) && value is T typed ? typed : default(T);
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
        IDialogParameters Parameters { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() : this(ButtonResult.None, new DialogParameters())
        { }

        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            this.Result = result;
            this.Parameters = parameters;
        }

        public ButtonResult Result { get; }
        public IDialogParameters Parameters { get; }
    }

    public interface IDialogAware
    {
        string Title { get; }
        event Action<IDialogResult> RequestClose;
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class DialogServiceExtensions
    {
        public static void ShowDialog(this IDialogService dialogService, string name, Action<IDialogResult> callback) =>
            dialogService.ShowDialog(name, new DialogParameters(), callback);
    }

    /// <summary>
    /// Shows the view registered under a dialog name in a modal window, its DataContext the view
    /// model registered with it.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IContainerProvider container;

        public DialogService(IContainerProvider container) => this.container = container;

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var viewModel = (IDialogAware)this.container.Resolve(typeof(IDialogAware), name);
            var view = (FrameworkElement)this.container.Resolve(typeof(object), name);
            view.DataContext = viewModel;
            // The title is copied once and the window gets no owner; Prism's dialog window binds
            // Title to the view model and takes the active window as owner.
            var window = new Window { Content = view, Title = viewModel.Title, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };

            IDialogResult result = null;
            Action<IDialogResult> requestClose = dialogResult =>
            {
                result = dialogResult;
                window.Close();
            };
            viewModel.RequestClose += requestClose;
            window.Closing += (sender, e) => e.Cancel = !viewModel.CanCloseDialog();
            window.Closed += (sender, e) =>
            {
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                callback?.Invoke(result ?? new DialogResult());
            };

            viewModel.OnDialogOpened(parameters);
            window.ShowDialog();
        }
    }
}

namespace Prism.Ioc
{
    public static class DialogRegistrationExtensions
    {
        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string name) where TViewModel : IDialogAware
        {
            containerRegistry.Register(typeof(object), typeof(TView), name);
            containerRegistry.Register(typeof(IDialogAware), typeof(TViewModel), name);
        }
    }
}
