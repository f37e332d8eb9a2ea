/*
 * Backs one journal image in a list. It holds the image's id, source and timestamp, opens a
 * details page for itself, and deletes itself once the user confirms. Deletion calls the cloud
 * API, pops the current page and then removes this instance from the collection shared by its
 * owner, so the list changes only after the server call returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Journal.ViewModels
{
    public class JournalImageViewModel : DeletableView
    {
        /// <summary>
        /// Collection supplied by the caller that also contains this item; delete removes this
        /// instance from it.
        /// </summary>
        private readonly ICollection<JournalImageViewModel> _journalImageViewModels;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IPageFactory _pageFactory;
        private readonly IAlertHandler _alertHandler;

        public Guid Id { get; set; }
        public ImageSource ImageSource { get; set; }
        public DateTime CreateTimestamp { get; set; }
        public bool IsSaving { get; set; }
        public AsyncCommand ViewDetailsCommand { get; }

        public JournalImageViewModel(
            ICollection<JournalImageViewModel> journalImageViewModels, 
            ICloudApiClient cloudApiClient, 
            IPageFactory pageFactory, 
            IAlertHandler alertHandler
        )
        {
            _journalImageViewModels = journalImageViewModels;
            _cloudApiClient = cloudApiClient;
            _pageFactory = pageFactory;
            _alertHandler = alertHandler;

            ViewDetailsCommand = new AsyncCommand(viewDetails);
            DeleteConfirmedCommand = new AsyncCommand(delete);
        }

        private async Task delete()
        {
            if (!await _alertHandler.Confirm(DialogPrompts.ConfirmDelete))
            {
                return;
            }

            IsProcessing = true;

            try
            {
                // The server delete runs first, and if it throws, the catch skips both the pop and
                // the removal, so the item stays listed.
                await _cloudApiClient.DeleteJournalImage(Id);
                await _pageFactory.PopNavigation();
                _journalImageViewModels.Remove(this);
            }
            catch (Exception e)
            {
                // Failures from the API or from navigation are shown to the user rather than
                // escaping the command.
                await _alertHandler.DisplayAlert(e);
            }
        }

        private async Task viewDetails()
        {
            await _pageFactory.PushImageDetailsPage(this);
        }
    }
}
