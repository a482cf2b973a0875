// Stand-in for the Android host and MAUI's platform layer: it starts the app as MainApplication
// does, prints the visible page as text, passes on typed commands and prints alerts. It draws
// nothing; dispatching runs each action at once, and a tap's awaits come back to the UI thread.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using RENNERIX;

namespace AndroidHostStandIn;

public sealed class AppHost : IKeyedServiceProvider, IDispatcherProvider, IDispatcher
{
    readonly IServiceProvider services;
    readonly IMauiContext context;
    readonly Window window;
    readonly TextWriter output;
    readonly UiThread ui = new();

    // Points the app at a SQL Server ("host,port") and the sales API; the rest of the connection string stays.
    public static void PointAt(string sqlServer, string api)
    {
        AppSettings.ConnectionString = Regex.Replace(AppSettings.ConnectionString, "Data Source=[^;]*", "Data Source=" + sqlServer);
        AppSettings.BaseAddress = api;
    }

    public AppHost(TextWriter output)
    {
        this.output = output;
        DispatcherProvider.SetCurrent(this);
        services = MauiProgram.CreateMauiApp().Services;
        context = new MauiContext(this);
        window = (Window)services.GetRequiredService<IApplication>().CreateWindow(new ActivationState(context));
        window.Handler = new WindowHandler(context);
    }

    // The page on screen; it and the window's page get a handler, as the platform gives them.
    public Page Visible
    {
        get
        {
            var page = window.Page switch
            {
                Shell shell => ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent(),
                NavigationPage navigation => navigation.CurrentPage,
                var other => other,
            };
            window.Page.Handler ??= new PageHandler(context);
            page.Handler ??= new PageHandler(context);
            return page;
        }
    }

    // The page's title, then its named elements in order; a list's rows through its ItemTemplate.
    public void Show()
    {
        var page = Visible;
        output.WriteLine($"== {(string.IsNullOrEmpty(page.Title) ? (page.Parent as BaseShellItem)?.Title : page.Title)} ==");
        foreach (var element in page.GetVisualTreeDescendants().OfType<Element>().Where(e => !string.IsNullOrEmpty(e.StyleId)))
            output.WriteLine($"{element.StyleId}: " + element switch
            {
                Entry entry => entry.Text,
                CheckBox box => box.IsChecked.ToString(),
                DatePicker picker => picker.Date?.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
                Button button => $"[{button.Text}]",
                ListView list => string.Concat((list.ItemsSource ?? Array.Empty<object>()).Cast<object>().Select(item =>
                {
                    var cell = (ViewCell)list.ItemTemplate.CreateContent();
                    cell.BindingContext = item;
                    return "\n  " + string.Join(" | ", cell.View.GetVisualTreeDescendants().OfType<Label>().Select(label => label.Text));
                })),
                _ => "",
            });
    }

    // set NAME VALUE, tap NAME, open TITLE (a flyout item); then the page is shown again.
    public void Run(string line)
    {
        var words = line.Trim().Split(' ', 3);
        string value = words.Length > 2 ? words[2] : "";
        var target = words.Length > 1 ? Visible.FindByName(words[1]) : null;
        var shell = window.Page as Shell;
        var flyoutItem = shell == null || words.Length < 2 ? null : ((IShellController)shell).GenerateFlyoutGrouping()
            .SelectMany(group => group).OfType<BaseShellItem>().FirstOrDefault(item => item.Title == words[1]);
        try
        {
            switch (words[0], target)
            {
                case ("set", Entry entry): entry.Text = value; break;
                case ("set", DatePicker picker): picker.Date = DateTime.ParseExact(value, "dd-MM-yyyy", CultureInfo.InvariantCulture); break;
                case ("set", CheckBox box): box.IsChecked = bool.Parse(value); break;
                case ("tap", Button button): ui.Run(((IButtonController)button).SendClicked); break;
                case ("open", _) when flyoutItem != null: ((IShellController)shell).OnFlyoutItemSelectedAsync(flyoutItem).Wait(); break;
                default: output.WriteLine($"unknown command or name: {line}"); return;
            }
        }
        catch (FormatException ex) when (words[0] == "set")
        {
            output.WriteLine(ex.Message);
            return;
        }
        Show();
    }

    Task<bool> Alert(Page page, AlertArguments alert)
    {
        output.WriteLine($"ALERT {alert.Title}: {alert.Message} [{alert.Cancel}]");
        return Task.FromResult(false);
    }

    // The app's services, and the alert presenter that MAUI asks the platform for.
    public object GetService(Type type) => services.GetService(type);
    public object GetKeyedService(Type type, object key) => key is "Microsoft.Maui.Controls.DisplayAlert"
        ? new Func<Page, AlertArguments, Task<bool>>(Alert) : ((IKeyedServiceProvider)services).GetKeyedService(type, key);
    public object GetRequiredKeyedService(Type type, object key) => GetKeyedService(type, key)
        ?? throw new InvalidOperationException($"no service {type} for {key}");

    public IDispatcher GetForCurrentThread() => this;
    public bool IsDispatchRequired => false;
    public bool Dispatch(Action action)
    {
        action();
        return true;
    }
    public bool DispatchDelayed(TimeSpan delay, Action action) => Dispatch(action);
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

    // Runs an action, then what its awaits post back, until the async void handlers it started have ended.
    sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> posted = new();
        int running;

        public override void Post(SendOrPostCallback callback, object state) => posted.Add((callback, state));
        public override void OperationStarted() => Interlocked.Increment(ref running);
        public override void OperationCompleted()
        {
            if (Interlocked.Decrement(ref running) == 0)
                posted.Add((_ => { }, null));
        }

        public void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                action();
                while (running > 0 || posted.Count > 0)
                {
                    var (callback, state) = posted.Take();
                    callback(state);
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    sealed class WindowHandler : ElementHandler<IElement, object>
    {
        public WindowHandler(IMauiContext context) : base(new PropertyMapper<IElement>()) => SetMauiContext(context);
        protected override object CreatePlatformElement() => new();
    }

    // A NavigationPage waits for its platform to finish each navigation.
    sealed class PageHandler : ViewHandler<IView, object>
    {
        static readonly CommandMapper<IView, PageHandler> Commands = new()
        {
            [nameof(IStackNavigation.RequestNavigation)] = (handler, view, request) =>
                ((IStackNavigation)view).NavigationFinished(((NavigationRequest)request).NavigationStack),
        };
        public PageHandler(IMauiContext context) : base(new PropertyMapper<IView>(), Commands) => SetMauiContext(context);
        protected override object CreatePlatformView() => new();
    }
}
