// Ugyanaz a delegált több néven: a hívók egy része így, más része úgy írja.
global using ValidationHandler = ActionHandler;
global using InitializeCallback = IsReadyCheck;
global using SaveCallback = IsEnabledCheck;
global using CalculationContext = ReportRequest;
global using BindingHost = FormController;
global using DialogField = Fokonyv.TextInputHolder;
global using CommandHandler = IsValidCheck;
global using TextInputHolder = Fokonyv.TextInputHolder;
global using ShortcutEntry = ShortcutBinding;
global using RefreshHandler = Shared.PreDefinedFunc;
