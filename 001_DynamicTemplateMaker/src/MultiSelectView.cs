/*
 * Shows a list of arbitrary items with a switch on each row and tracks which ones the user picks.
 * Each item is wrapped in a WrappedSelection whose IsSelected flag is bound to the row's switch,
 * so tapping a row and flipping the switch change the same flag. Switch toggles are passed on
 * through the SectionSelected callback with the wrapper as sender. GetSelection reads the flags
 * back to return the chosen items.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DynamicTemplateMaker.Logic;
namespace DynamicTemplateMaker
{
    public class MultiSelectView<T> : ContentView
    {     
        /// <summary>
        /// Receives the row's WrappedSelection and the toggle arguments. Because the switch follows
        /// IsSelected, a row tap that flips the flag raises it too.
        /// </summary>
        public Action<object, EventArgs> SectionSelected; 

        public List<WrappedSelection<T>> WrappedItems = new List<WrappedSelection<T>>();

        public MultiSelectView(List<T> items,IList<MenuItem> contextActions=null)
        {              
            // All items start unselected. The ListView shares this list, so flag changes reach the
            // rows through property change notifications.
            WrappedItems = (from item in items
                            select new WrappedSelection<T> { Item = item, IsSelected = false }).ToList();

            var listView = new ListView
            {
                ItemsSource = WrappedItems,
                ItemTemplate = new DataTemplate(() => new WrappedItemSelectionTemplate(ListViewItemSwitchClicked, contextActions)),
                VerticalOptions = LayoutOptions.FillAndExpand
            };           

            listView.ItemTapped += OnItemTapped;

            this.Content = listView; 
        }


        void ListViewItemSwitchClicked(object sender, ToggledEventArgs e)
        {
            var contextObject = ((Switch)sender).BindingContext;

            SectionSelected?.Invoke(contextObject, e);       
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;

            var wrappedItem = (WrappedSelection<T>)e.Item;
            // The tap flips the flag and clears the list selection, so no row stays highlighted
            // and only the switch shows the state.
            wrappedItem.IsSelected = !wrappedItem.IsSelected;
            ((ListView)sender).SelectedItem = null;
        }

        //Returns the selected list of original items or an empty list if there is not selction
        public List<T> GetSelection()
        {
            return (from item in WrappedItems
                    where item.IsSelected == true
                    select item.Item).ToList();
        }

        //wraps a Selectable View Item around any type by adding a IsSelected Value
        public class WrappedSelection<P> : INotifyPropertyChanged
        {
            public P Item { get; set; }
            private bool isSelected;

            public bool IsSelected
            {
                get
                {
                    return isSelected;
                }
                set
                {
                    if (isSelected != value)
                    {
                        isSelected = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    }
                }
            }

            /// <summary>
            /// Starting with an empty delegate lets the setter invoke PropertyChanged without a
            /// null check.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
        }

        //Default Template for the Wrapped Items
        public class WrappedItemSelectionTemplate : ViewCell
        {
            public WrappedItemSelectionTemplate(EventHandler<ToggledEventArgs> switchListener,IList<MenuItem> contextActions)
            {          
                // The label binds to Item.Name, so T needs a Name property for the row to show any
                // text.
                var label = new Label { }; label.SetBinding(Label.TextProperty, new Binding("Item.Name"));
                label.FontSize = 12;
                var switchView = new Switch { }; switchView.SetBinding(Switch.IsToggledProperty, new Binding("IsSelected"));
                switchView.Toggled += switchListener;

                var relativeLayout = new RelativeLayout
                {
                };

                var image = new Image();

                var className = typeof(T).ToString();
                // Keeps the text after the last dot of the full type name, so a.b.TemplateSection
                // becomes TemplateSection; types other than the two named below get no icon.
                className = className.Substring(className.LastIndexOf(".") + 1, className.Length - className.LastIndexOf(".") - 1); 

                switch(className)
                {
                    case "TemplateSection": image.Source = "section.png"; break;
                    case "TemplateCategory": image.Source = "category.png"; break;
                }

                relativeLayout.Children.Add(image,
                                         Constraint.Constant(5),
                                         Constraint.Constant(5),
                                         Constraint.Constant(25),
                                         Constraint.Constant(25)
                                         );


                // The cell uses fixed offsets: a 25×25 icon at (5,5), a label from x=30 that is
                // parent width minus 95 wide, and a 50-wide switch at parent width minus 55. In a
                // 400-wide cell the label ends at 335 and the switch spans 345 to 395.
                relativeLayout.Children.Add(label,
                    Constraint.Constant(30),
                    Constraint.Constant(8),
                    Constraint.RelativeToParent((p) => { return p.Width - 95; }),
                    Constraint.RelativeToParent((p) => { return p.Height - 10; })
                    );

                relativeLayout.Children.Add(switchView,
                    Constraint.RelativeToParent((p) => { return p.Width - 55; }),
                    Constraint.Constant(5),
                    Constraint.Constant(50),
                    Constraint.RelativeToParent((p) => { return p.Height - 10; })
                    );

                View = relativeLayout;

                // The same MenuItem objects are added to every row's context menu.
                if (contextActions != null)
                    foreach (var action in contextActions)
                        ContextActions.Add(action);
            }
        }
    }
}
