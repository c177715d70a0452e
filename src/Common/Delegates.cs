/*
 * Delegate signatures for WPF routed-event handlers, parameterless yes/no checks, and producing
 * text from a ReportRequest.
 */
using System.Threading.Tasks;
using System.Windows;

public delegate void ButtonClickHandler(object sender, RoutedEventArgs e);

public delegate void ItemClickHandler(object sender, RoutedEventArgs e);

public delegate void SelectionHandler(object sender, RoutedEventArgs e);

public delegate bool IsReadyCheck();

public delegate bool IsValidCheck();

public delegate bool IsEnabledCheck();

public delegate bool IsVisibleCheck();

/// <summary>
/// Asynchronous form of the checks; the answer is the result of the returned task.
/// </summary>
public delegate Task<bool> AsyncCheck();

public delegate string TextProvider(ReportRequest request);
