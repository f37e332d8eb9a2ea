/*
 * Backs one journal note. It shows a shortened preview in a list, opens a details page where the
 * text is edited through a separate draft, and saves or deletes the note through the cloud API.
 * viewDetails copies Body into BodyDraft before pushing the page, so edits touch only the draft.
 * Only a successful save copies the draft back into Body, which also refreshes ShortBody. IsSaving
 * blocks overlapping saves and drives the toolbar label. Save and delete both pop navigation after
 * the server call, and delete also removes this instance from the collection its owner shares.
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
using JournalNote = Elnorex.Services.CloudApi.Models.JournalNote;

namespace Elnorex.Mobile.Areas.Journal.ViewModels
{
    public class JournalNoteViewModel : DeletableView
    {
        /// <summary>
        /// Preview cut-off: a body of 60 or more characters is cut to its first 60 and followed by
        /// an ellipsis.
        /// </summary>
        private const int _maxBodyLength = 60;
        
        /// <summary>
        /// Only its Id is read after construction, as the key for the put and delete calls.
        /// </summary>
        private readonly JournalNoteResponse _journalNote;
        private readonly ICollection<JournalNoteViewModel> _journalNoteViewModels;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IPageFactory _pageFactory;
        private readonly IAlertHandler _alertHandler;
        private bool _isSaving;
        private string _body;
        private string _bodyDraft;

        public string Title { get; set; }

        public string Body
        {
            get => _body;
            set
            {
                if (value == _body)
                {
                    return;
                }

                _body = value;
                OnPropertyChanged(nameof(Body));
                // ShortBody is computed from Body and has no backing field, so bindings to it are
                // notified here as well.
                OnPropertyChanged(nameof(ShortBody));
            }
        }

        public string BodyDraft
        {
            get => _bodyDraft;
            set
            {
                if (value == _bodyDraft)
                {
                    return;
                }

                _bodyDraft = value;
                OnPropertyChanged(nameof(BodyDraft));
            }
        }

        public string ShortBody
        {
            get
            {
                // Example: a 75-character body gives its first 60 characters plus "...", 63 in
                // all. Exactly 60 characters also gets the ellipsis, 59 is returned unchanged, and
                // null passes through as null.
                if (Body != null && Body.Length >= _maxBodyLength)
                {
                    return Body.Substring(0, _maxBodyLength) + "...";
                }

                return Body;
            }
        }

        public DateTime Date { get; set; }
        public DateTime CreateTimestamp { get; set; }

        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                if (_isSaving == value)
                {
                    return;
                }

                _isSaving = value;
                OnPropertyChanged(nameof(IsSaving));
                // The toolbar label is derived from this flag, so its change is raised together
                // with it.
                OnPropertyChanged(nameof(SaveToolbarItemText));
            }
        }

        public string SaveToolbarItemText
        {
            get
            {
                if (_isSaving)
                {
                    return "Saving...";
                }

                return "Save";
            }
        }

        public AsyncCommand ViewDetailsCommand { get; }
        public AsyncCommand SaveCommand { get; }

        public JournalNoteViewModel(
            JournalNoteResponse journalNote, 
            ICollection<JournalNoteViewModel> journalNoteViewModels, 
            ICloudApiClient cloudApiClient, 
            IPageFactory pageFactory, 
            IAlertHandler alertHandler
        )
        {
            _journalNote = journalNote;
            _journalNoteViewModels = journalNoteViewModels;
            _cloudApiClient = cloudApiClient;
            _pageFactory = pageFactory;
            _alertHandler = alertHandler;

            // Assigned through the setter, so the Body and ShortBody notifications fire during
            // construction.
            Body = journalNote.Body;
            CreateTimestamp = journalNote.CreateTimestamp;

            ViewDetailsCommand = new AsyncCommand(viewDetails);
            SaveCommand = new AsyncCommand(save);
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
                await _cloudApiClient.DeleteJournalNote(_journalNote.Id);
                await _pageFactory.PopNavigation();
                _journalNoteViewModels.Remove(this);
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
            }
        }

        private async Task save()
        {
            // Ignores a second invocation while an earlier save is still waiting on the server.
            if (_isSaving)
            {
                return;
            }

            IsSaving = true;

            try
            {
                // Sends only the draft text. Body keeps the last saved value until this call
                // succeeds.
                await _cloudApiClient.PutJournalNote(_journalNote.Id, new JournalNote
                {
                    Body = BodyDraft
                });

                // Set only after the put returns, so a failed save leaves the list preview
                // unchanged and the draft still holds the edit.
                Body = BodyDraft;
                await _pageFactory.PopNavigation();
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
            }

            // Reached both after success and after an error has been displayed, which allows
            // saving again.
            IsSaving = false;
        }

        private async Task viewDetails()
        {
            // Seeds the editor with the current text on each visit, which discards any unsaved
            // draft from an earlier visit.
            BodyDraft = Body;

            await _pageFactory.PushNoteDetailsPage(this);
        }
    }
}
