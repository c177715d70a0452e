// Ugyanaz a delegált több néven: a hívók egy része így, más része úgy írja.
global using ValidationHandler = ActionHandler;
global using InitializeCallback = IsReadyCheck;
global using SaveCallback = IsEnabledCheck;
global using CalculationContext = ReportRequest;
global using BindingHost = DocumentController;
global using ConfigStore = CodeValidator;
global using DialogMode = DialogKind;
global using ExecutionMode = ValidationMode;
global using MatchMode = DefaultPosition;
global using LookupDialog = Reports.InputDialog;
global using ItemRegistry = InvoiceController;
global using RecordValidator = FieldLookupHelper;
global using Editors;
global using DialogField = Fokonyv.TextInputHolder;
global using CommandHandler = IsValidCheck;
global using TextInputHolder = Fokonyv.TextInputHolder;
global using ShortcutEntry = ShortcutBinding;
global using RefreshHandler = Shared.PreDefinedFunc;
