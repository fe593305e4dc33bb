/*
 * Shows the selected event's photos a batch at a time. GetData reads the whole photo list from
 * SelectedEventHelper into _eventPhotos and starts a fresh display collection holding the first
 * batch; each run of LoadMoreCommand then appends the next batch. RefreshCommand has the helper
 * reload and runs GetData again, which resets the display to the first batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Photos
{
    /// <summary>
    /// The selected event's photo gallery, in display order, shown in batches of 20 as the list
    /// scrolls.
    /// </summary>
    public class PhotoListViewModel : BaseViewModel
    {
        /// <summary>
        /// With 45 photos the display grows to 20, then 40, then 45; further loads add nothing.
        /// </summary>
        private const int BatchSize = 20;
        /// <summary>
        /// The whole list; EventPhotosForDisplay always holds a leading part of it, in the same
        /// order.
        /// </summary>
        private List<EventPhotoModel> _eventPhotos = new List<EventPhotoModel>();
        private ObservableCollection<EventPhotoModel> _eventPhotosForDisplay = new ObservableCollection<EventPhotoModel>();

        public string PhotosDisplayName => strings.Photos;

        public ObservableCollection<EventPhotoModel> EventPhotosForDisplay
        {
            get => _eventPhotosForDisplay;
            set => SetProperty(ref _eventPhotosForDisplay, value);
        }

        public Command RefreshCommand { get; }
        public Command LoadMoreCommand { get; }

        public PhotoListViewModel()
        {
            // The refresh drops the cached photos, so GetData fetches them again.
            RefreshCommand = new Command(() =>
            {
                SelectedEventHelper.Instance.ReloadEventPhotos();
                // GetData is async void and is not awaited, so the command returns at once.
                GetData();
            });
            LoadMoreCommand = new Command(LoadMorePhotos);
        }

        /// <summary>
        /// Reads the photos cached on the selected event, fetching them on a worker the first
        /// time; a failed fetch shows the error and leaves the gallery empty.
        /// </summary>
        public async void GetData()
        {
            try
            {
                // Without a selected event there is nothing to show, so the user is sent to the
                // root page.
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                IsBusy = true;
                var eventPhotos = await Task.Run(() => SelectedEventHelper.Instance.EventPhotos);
                if (eventPhotos == null)
                {
                    // A null list from the helper means the fetch failed; the reason is read from
                    // LastFetchResultCode.
                    GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode);
                }

                _eventPhotos = eventPhotos ?? new List<EventPhotoModel>();
                // A fresh collection is needed because LoadMorePhotos skips as many photos as are
                // already shown; reusing the old one would skip the first batch.
                EventPhotosForDisplay = new ObservableCollection<EventPhotoModel>();
                LoadMorePhotos();
                IsLoaded = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void LoadMorePhotos()
        {
            try
            {
                // Skipping by the count shown takes the next slice: with 20 shown it takes photos
                // 20 to 39. Once all are shown the loop adds nothing.
                foreach (var eventPhoto in _eventPhotos.Skip(EventPhotosForDisplay.Count).Take(BatchSize))
                {
                    EventPhotosForDisplay.Add(eventPhoto);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
