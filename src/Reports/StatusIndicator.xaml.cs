using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Reports
	{
	public sealed partial class StatusIndicator : System.Windows.Controls.UserControl
		{
		public StatusIndicator()
			{
			this.InitializeComponent();
			}
		}
	}
