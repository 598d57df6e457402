/*
 * Shows the shared event history in a list view whose sortable columns are built in code. On load
 * it asks the proxy for events from the current time and wraps the collection in a
 * CollectionViewSource. It also gives each column header the sortList command, with that column's
 * property name as the parameter. Header clicks and collection changes both end in refreshSort,
 * which rebuilds one sort description from sortColumn and sortAscending.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Interaction logic for EventList.xaml
    /// </summary>
    public partial class EventList : UserControl
    {
        public DateTime lastDate;
        private CollectionViewSource eventsView;
        /// <summary>
        /// Static, so every EventList shares one collection. It is fetched and subscribed to only
        /// while still null, which ties CollectionChanged to the first instance constructed.
        /// </summary>
        private static ObservableCollection<HistoryDto> eventHistory;
        /// <summary>
        /// Property name of HistoryDto to sort by. It stays null until a header is clicked or the
        /// collection first changes, which sets historyDate.
        /// </summary>
        private string sortColumn;

        public EventList()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(EventList_Loaded);

            if (eventHistory == null)
            {
                eventHistory = WebServiceProxy.getHaServiceProxy().eventHistory;
                eventHistory.CollectionChanged += eventHistory_CollectionChanged;
            }
        }

        private void EventList_Loaded(object sender, RoutedEventArgs e)
        {
            lastDate = DateTime.Now;
            WebServiceProxy.getHaServiceProxy().getEvents(lastDate);
           
            // A new view source is made on every load, and eventsView must exist before sortList
            // or refreshSort touch its SortDescriptions.
            eventsView = new CollectionViewSource();
            eventsView.Source = eventHistory;

            var gridView = new GridView ();
            gridView.AllowsColumnReorder = true;
            
            var headerStyle = new System.Windows.Style();
            
            gridView.ColumnHeaderContainerStyle = headerStyle;
            gridView.ColumnHeaderContainerStyle.Setters.Add(new Setter(VisibilityProperty, Visibility.Visible));
                
            var gridViewColumn = new GridViewColumn {DisplayMemberBinding = new Binding("historyDate") { StringFormat = "{0:g}" } };
            gridViewColumn.DisplayMemberBinding = new Binding("historyDate");
            gridViewColumn.Width = 170;
            // Each header sends its column's bound property name as the command parameter, so
            // sorting uses the same names as the display bindings.
            var gridViewColumnHeader = new GridViewColumnHeader {Command=sortList,CommandParameter="historyDate",Content="Date", Visibility=Visibility.Visible};
            
            gridViewColumn.Header = gridViewColumnHeader;
            gridView.Columns.Add(gridViewColumn);

            gridViewColumn = new GridViewColumn {DisplayMemberBinding = new Binding("deviceName")};
            gridViewColumnHeader = new GridViewColumnHeader { Command = sortList, CommandParameter = "deviceName", Content = "Name" };
            gridViewColumn.Header = gridViewColumnHeader;
            gridViewColumn.Width = 140;
            gridView.Columns.Add(gridViewColumn);

            gridViewColumn = new GridViewColumn { DisplayMemberBinding = new Binding("changeName") };
            gridViewColumnHeader = new GridViewColumnHeader { Command = sortList, CommandParameter = "changeName", Content = "Event" };
            
            gridViewColumn.Header = gridViewColumnHeader;
            gridViewColumn.Width = 120;
            gridView.Columns.Add(gridViewColumn);

            gridViewColumn = new GridViewColumn { DisplayMemberBinding = new Binding("changeType") };
            gridViewColumnHeader = new GridViewColumnHeader { Command = sortList, CommandParameter = "changeType", Content = "Type" };

            gridViewColumn.Header = gridViewColumnHeader;
            gridViewColumn.Width = 100;
            gridView.Columns.Add(gridViewColumn); 

            lstEvents.View = gridView;


            // A plain StackPanel replaces the default items panel, so every row is created rather
            // than virtualized.
            var itemsPanelTemplate = new ItemsPanelTemplate();
            itemsPanelTemplate.VisualTree = new FrameworkElementFactory(typeof(StackPanel));
            lstEvents.ItemsPanel = itemsPanelTemplate;
            
            lstEvents.VerticalAlignment = VerticalAlignment.Stretch;
            lstEvents.ItemsSource = eventsView.View;

            // sortColumn may still be null here, and any exception this causes is discarded inside
            // refreshSort.
            refreshSort();
        }

        private void eventHistory_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The first change selects the date column, so events appear sorted by date before any
            // header is clicked.
            if (sortColumn == null)
            {
                sortColumn = "historyDate";    
            }

            refreshSort();
            lstEvents.ItemsSource = eventsView.View;
        }

        public ICommand sortList
        {
            get
            {
                if (_sortList == null)
                {
                    _sortList = new CommandStub();
                    _sortList.OnExecuting += _sortList_OnExecuting;
                }
                return _sortList;
            }
        }

        void _sortList_OnExecuting(object parameter)
        {
            sortColumn = (string)parameter;

            // refreshSort replaces this description after sortAscending flips, so the new flag
            // value decides the direction. Starting from false, a click adds Descending, flips the
            // flag to true and ends Ascending. The flag is not reset per column, so switching to
            // another column also reverses the direction.
            eventsView.SortDescriptions.Clear();
            
            if(sortAscending)
            {
                eventsView.SortDescriptions.Add(new SortDescription(sortColumn, ListSortDirection.Ascending));
                sortAscending = false;
            }
            else
            {
                eventsView.SortDescriptions.Add(new SortDescription(sortColumn, ListSortDirection.Descending));
                sortAscending = true;
            }

            refreshSort();
        }

        private void refreshSort()
        {
            try
            {
                // Clearing first keeps exactly one sort description. The empty catch discards any
                // exception, which leaves the view with no sort.
                eventsView.SortDescriptions.Clear();
                if (sortAscending) eventsView.SortDescriptions.Add(new SortDescription(sortColumn, ListSortDirection.Ascending));
                
                else eventsView.SortDescriptions.Add(new SortDescription(sortColumn, ListSortDirection.Descending));
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Defaults to false, so sorting is descending until a header click flips it.
        /// </summary>
        public bool sortAscending {get; set;}
        private CommandStub _sortList;
    }
}
