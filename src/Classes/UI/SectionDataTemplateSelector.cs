/*
 * Chooses a side-menu row template for each Section from its id, selected flag and restricted
 * flag. It builds the DataTemplate on first request and keeps it in a dictionary, so later items
 * with the same key get the same instance. Each template builds a ViewCell: an AbsoluteLayout
 * holding a stack of a 50-high grid and a 1-high divider. The grid has an optional 46-wide icon
 * column before a star-width title column. Colours, boldness and the icon column are fixed from
 * the captured item, while icon source and title text are bound to each cell's context.
 */
using DralaNor.Models;
using Microsoft.Maui.Controls;
using System.Collections.Generic;

namespace DralaNor.Classes.UI;

    /// <summary>
    /// Builds one side-menu row per section id and selected/restricted state and caches it, so each
    /// gets its template built only once.
    /// </summary>
    public class SectionDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// IsRoot and the empty-image test are not part of the key.
        /// </summary>
        private Dictionary<(SectionIdentificator, bool, bool), DataTemplate> Templates { get; }

        public DataTemplate SectionTemplate { get; set; }

        public SectionDataTemplateSelector()
        {
            Templates = new Dictionary<(SectionIdentificator, bool, bool), DataTemplate>();
            // Retain instances!
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The casts assume every item is a Section; any other item type throws
            // InvalidCastException here.
            var key = (((Section)item).Id, ((Section)item).IsSelected, ((Section)item).IsRestricted);
            if (Templates.ContainsKey(key))
            {
                return Templates[key];
            }
            else
            {
                // The lambda captures item, so colours and layout come from the first Section seen
                // for this id and state.
                var template = new DataTemplate(() => {
                    
                    // Any Image other than the empty string, null included, counts as an icon and
                    // gets its own column.
                    bool hasIcon = ((Section)item).Image != "";
                    var IsSelected = ((Section)item).IsSelected;
                    var IsRoot = ((Section)item).IsRoot;
                    var IsRestricted = ((Section)item).IsRestricted;

                    Color backgroundColor = IsSelected ? Colors.LightGray : Colors.White;
                    Color dividerColor = Color.FromHex("#FFFFFF");
                    int indentation_level = 46;
                    // A restricted non-root row takes a fixed tint instead, even when it is
                    // selected; root rows keep grey or white.
                    if(!IsRoot && IsRestricted)
                    {
                        backgroundColor = Color.FromHex("#eaf5fc");
                        dividerColor = Color.FromHex("#FFFFFF");
                    }
                
					var layout = new AbsoluteLayout
					{
						BackgroundColor = Colors.White,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand 
					};
					
					CompressedLayout.SetIsHeadless(layout, true);

					var vertical_stack_layout = new StackLayout {
                        HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0),
					};

                    var grid = new Grid
                    {
						Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0),
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HeightRequest = 50,
                        BackgroundColor = backgroundColor
						
                    };
                    
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    
                    if (hasIcon)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = indentation_level
                        });
                    }
                    grid.ColumnDefinitions.Add(
                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        }
                    );

                    if (hasIcon)
                    {
                        var image = new Image();
                        // Bound by path, so the source follows the cell's BindingContext rather
                        // than the item that built the template.
                        image.SetBinding(Image.SourceProperty, "Image");
                        image.WidthRequest = 26;
                        image.HeightRequest = 26;
                        image.HorizontalOptions = LayoutOptions.End;
                        image.VerticalOptions = LayoutOptions.Center;
                        image.Margin = new Thickness(10, 0, 0, 0);
                        grid.Add(image, 0, 0);
                    }
                    
                    // Without an icon the title sits 62 in (46 + 16); with one it sits 10 right of
                    // the 46-wide icon column. The colour lookup throws if SidebarColor is missing
                    // from the app resources.
                    var section_title = new Label
                    {
						HorizontalTextAlignment = TextAlignment.Start, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start,
						FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = IsSelected ? FontAttributes.Bold : FontAttributes.None,
						TextColor = (Color)Application.Current.Resources["SidebarColor"],
                        Margin = new Thickness(hasIcon ? 10 : indentation_level+16, 0, 0, 0)
                    };
                    section_title.SetBinding(Label.TextProperty, "Title");
					
					// Without an icon only one column exists, so the title goes to column 0.
					if (hasIcon)
					{
                        grid.Add(section_title, 1, 0);
                    }
                    else
                    {
                        grid.Add(section_title, 0, 0);
                    }

					var divider = new BoxView
			        {
			            BackgroundColor = dividerColor, HeightRequest = 1,
						HorizontalOptions = LayoutOptions.FillAndExpand,
                    };
                    
                    vertical_stack_layout.Children.Add(grid);
					vertical_stack_layout.Children.Add(divider);

					layout.Children.Add(vertical_stack_layout);

                    return new ViewCell
                    {
                        View = layout
                    };
                });

                // Retain instances!
                Templates[key] = template;

                return template;
            }
        }
    }
