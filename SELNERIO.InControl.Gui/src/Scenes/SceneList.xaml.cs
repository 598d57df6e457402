/*
 * Shows the scene list from the shared web service proxy and reports the picked scene to its host
 * through SceneSelected. A row's activate button acts on that row's own scene, located from the
 * button, not on the selected scene.
 */
using MjpegProcessor;
using SELNERIO.InControl.Gui.HaProxy;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for SceneList.xaml
    /// </summary>
    public partial class SceneList : UserControl
    {
        public delegate void SceneSelectedEventHandler(SceneProxy scene);

        public event SceneSelectedEventHandler SceneSelected;

        public SceneList()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            WebServiceProxy proxy = WebServiceProxy.getHaServiceProxy();
            // Binds the list to the proxy's scenes collection each time the control loads.
            lstScenes.ItemsSource = proxy.scenes;
        }

        private void lstScenes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SceneProxy scene = lstScenes.SelectedItem as SceneProxy;
            // A cleared selection, or a selection with no subscribers, raises nothing.
            if (scene != null && SceneSelected != null)
            {
                SceneSelected(scene);
            }
        }

        private void btnActiviate_click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            ListBoxItem itm = lstScenes.ContainerFromElement(btn) as ListBoxItem;
            SceneProxy scene = itm.Content as SceneProxy;
            if (scene != null)
                WebServiceProxy.activateScene(scene.sceneId);
        }

        public SceneProxy selectedScene
        {
            get { return lstScenes.SelectedItem as SceneProxy; }
        }

        public void setSelectedScene(Guid sceneId)
        {
            // Scans items in order and selects the first scene with a matching id; if none
            // matches, the current selection stays.
            foreach (object itm in lstScenes.Items)
            {
                SceneProxy scene = itm as SceneProxy;
                if (scene != null && scene.sceneId == sceneId)
                {
                    // Setting SelectedItem raises SelectionChanged when the selection actually
                    // changes, so SceneSelected fires just as it does for a user pick.
                    lstScenes.SelectedItem = scene;
                    break;
                }
            }
        }
    }
}
