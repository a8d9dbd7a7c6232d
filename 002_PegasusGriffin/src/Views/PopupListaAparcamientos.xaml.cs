/*
 * Shows the given parking entries in a popup list: the view model fills its list first, the list
 * view binds to it and is sized to fit every row, and any selection is cleared at once.
 */
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupListaAparcamientos : PopupPage
    {
        private PopupListaAparcamientosViewModel ViewModel = new PopupListaAparcamientosViewModel();
        public PopupListaAparcamientos(List<AparcamientoSimplificado> aparcamientos)
        {
            ViewModel.InicializarLista(aparcamientos);
            InitializeComponent();
            // ParksView only exists after InitializeComponent, so binding has to follow it.
            ParksView.ItemsSource = ViewModel.Aparcamientos;
            ParksView.ItemSelected += UnSelect;
            // Height grows by Constantes.Height40 per entry plus 1, so three entries give three
            // times that plus 1.
            ParksView.HeightRequest = (ViewModel.Aparcamientos.Count * Constantes.Height40) + 1;
        }
        private void UnSelect(object sender, EventArgs e) => ParksView.SelectedItem = null;
    }
}
