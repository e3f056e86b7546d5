/*
 * Shows a dashboard model loaded from the dashboard service and offers a secondary Refresh toolbar
 * item that reloads it. While the page is visible, a timer repeatedly raises a change notification
 * for DashboardModel, so bindings re-read it without a new fetch. Appearing creates the timer and
 * disappearing disposes it. Each tile command opens the computer list filtered by a traffic light
 * status, using the tablet or the phone list view model depending on the device idiom.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using SeltezaRestClient.Services;
using CalbeLia.Models;
using CalbeLia.Services.Dashboard;
using CalbeLia.ViewModels.Base;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    public class DashboardViewModel : ViewModelBase
    {
        private readonly IDashboardService dashboardService;
        /// <summary>
        /// A System.Threading.Timer, so its callback runs on a thread-pool thread; it exists only
        /// between AppearingAsync and DisappearingAsync.
        /// </summary>
        Timer TimeAgoTimer;

        List<ToolbarItem> toolbarItems;
        public List<ToolbarItem> ToolbarItems
        {
            get => toolbarItems;
            set
            {
                toolbarItems = value;
                OnPropertyChanged(nameof(ToolbarItems));
            }
        }

        public DashboardViewModel(IDashboardService dashboardService)
        {
            this.dashboardService = dashboardService;
        }

        public override Task InitializeAsync(object navigationData)
        {
            base.InitializeAsync(navigationData);

            ToolbarItems = new List<ToolbarItem> {
                    new ToolbarItem ()
                    {
                        Text="Refresh",
                        Command=RefreshCommand,
                        Order = ToolbarItemOrder.Secondary
                    }
            };
            // Returning the load task lets the navigation layer await the first fetch.
            return LoadData();
        }

        public override Task AppearingAsync(VisualElement view)
        {
            if (DashboardModel != null)
            {
                // Re-raising the notification on return makes bindings re-read the model the page
                // already holds.
                OnPropertyChanged(nameof(DashboardModel));
            }
            // The null check stops a second timer from starting if the page appears again before
            // it has disappeared.
            if (TimeAgoTimer == null)
            {
                TimeAgoTimer = new Timer((_) =>
                {
                    OnPropertyChanged(nameof(DashboardModel));
                }, null, 30000, 60000);
            }
            return Task.CompletedTask;
        }

        public override Task DisappearingAsync(VisualElement view)
        {
            TimeAgoTimer?.Dispose();
            // Nulling the field lets the next AppearingAsync create a fresh timer.
            TimeAgoTimer = null;
            return base.DisappearingAsync(view);
        }

        DashboardModel dashboardModel;
        public DashboardModel DashboardModel
        {
            get => dashboardModel;
            set
            {
                dashboardModel = value;
                OnPropertyChanged(nameof(DashboardModel));
            }
        }

        /// <summary>
        /// This is the command bound to the Refresh toolbar item built in InitializeAsync.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await LoadData());

        public ICommand AttentionTileTapped => new AsyncCommand<ComputerListModel>(AttentionTileTappedMethod);

        public ICommand UnprotectedTileTapped => new AsyncCommand<ComputerListModel>(UnprotectedTileTappedMethod);

        public ICommand ProtectedTileTapped => new AsyncCommand<ComputerListModel>(ProtectedTileTappedMethod);

        public ICommand ComputerCountTapped => new AsyncCommand<ComputerListModel>(ComputerCountTappedMethod);

        private async Task LoadData()
        {
            await RunWithBusy(async () =>
            {
                var result = await dashboardService.GetDashboardModelAsync();
                // A null result keeps the previously shown model instead of blanking the
                // dashboard.
                if (result != null)
                {
                    DashboardModel = result;
                }
            });
        }

        /// <summary>
        /// The tapped item argument is ignored; only the idiom and the fixed status choose the
        /// destination.
        /// </summary>
        private Task AttentionTileTappedMethod(ComputerListModel arg)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                return NavigationService.NavigateToAsync<ComputerListTabletViewModel>(ComputerTrafficLightStatus.Attention);
            }

            return NavigationService.NavigateToAsync<ComputerListViewModel>(ComputerTrafficLightStatus.Attention);
        }

        private Task UnprotectedTileTappedMethod(ComputerListModel arg)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                return NavigationService.NavigateToAsync<ComputerListTabletViewModel>(ComputerTrafficLightStatus.UnProtected);
            }

            return NavigationService.NavigateToAsync<ComputerListViewModel>(ComputerTrafficLightStatus.UnProtected);
        }

        private Task ProtectedTileTappedMethod(ComputerListModel arg)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                return NavigationService.NavigateToAsync<ComputerListTabletViewModel>(ComputerTrafficLightStatus.Protected);
            }

            return NavigationService.NavigateToAsync<ComputerListViewModel>(ComputerTrafficLightStatus.Protected);
        }

        /// <summary>
        /// Uses the All status, so the list opens unfiltered by traffic light.
        /// </summary>
        private Task ComputerCountTappedMethod(ComputerListModel arg)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                return NavigationService.NavigateToAsync<ComputerListTabletViewModel>(ComputerTrafficLightStatus.All);
            }

            return NavigationService.NavigateToAsync<ComputerListViewModel>(ComputerTrafficLightStatus.All);
        }
    }
}
