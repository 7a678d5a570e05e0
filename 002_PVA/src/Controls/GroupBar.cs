/*
 * Makes a Grid of Expander children behave as an accordion. On load, each Expander gets the shared
 * style from the application resources, an Expanded handler and its own row, and non-Expander
 * children are left untouched. When one Expander opens, it takes the remaining height and every
 * other Expander is collapsed.
 */
using System.Windows;
using System.Windows.Controls;

namespace PVA.Controls
{
	/// <summary>
	/// GroupBar
	/// </summary>
	public class GroupBar : Grid
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GroupBar"/> class.
		/// </summary>
		public GroupBar()
		{
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			var expanderStyle = (Style)Application.Current.Resources["GroupBarExpanderItemStyle"];
			int childIndex = 0;
			foreach (object obj in Children)
			{
				var expander = obj as Expander;
				if (expander != null)
				{
					expander.Style = expanderStyle;

					expander.Expanded += OnChildExpanded;

					// The first Expander starts in the star-sized row, so it fills the leftover
					// height, while later ones size to their headers.
					var rowDef = new RowDefinition
					{
						Height = childIndex == 0 ?
							new GridLength(1, GridUnitType.Star) :
							new GridLength(1, GridUnitType.Auto)
					};
					RowDefinitions.Add(rowDef);

					SetRow(expander, childIndex);

					++childIndex;
				}
			}
		}

		private void OnChildExpanded(object sender, RoutedEventArgs e)
		{
			var expandingChild = (Expander)sender;
			foreach (object obj in Children)
			{
				var expander = obj as Expander;
				if (expander != null)
				{
					// The row index comes from the SetRow call in OnLoaded, so this relies on that
					// setup having run first.
					RowDefinition rowDef = RowDefinitions[GetRow(expander)];

					if (expander == expandingChild)
					{
						rowDef.Height = new GridLength(1, GridUnitType.Star);
					}
					else
					{
						expander.IsExpanded = false;
						rowDef.Height = new GridLength(1, GridUnitType.Auto);
					}
				}
			}
		}
	}
}
