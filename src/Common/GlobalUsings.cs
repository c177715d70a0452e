// Ugyanaz a delegált több néven: a hívók egy része így, más része úgy írja.
global using ValidationHandler = ActionHandler;
global using InitializeCallback = IsReadyCheck;
global using SaveCallback = IsEnabledCheck;
