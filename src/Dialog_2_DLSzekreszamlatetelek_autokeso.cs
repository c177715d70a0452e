using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Reports
	{
	public sealed class StatusIndicator : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
		{
		internal System.Windows.Shapes.Rectangle StatusRectangle;

		public StatusIndicator()
			{
			this.InitializeComponent();
			}

		private bool contentLoaded = false;
		public void InitializeComponent() 
			{
			if (contentLoaded) 
				return;

			contentLoaded = true;
			System.Uri resourceLocator = new System.Uri(StringTable.Get(-371681435), System.UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
			}

		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
			{
			switch (connectionId) 
				{
				case 1: 
					this.StatusRectangle = ((System.Windows.Shapes.Rectangle)(target));
					break;
				default:
					this.contentLoaded = true;
					break;
				}
			}
		}
	}
