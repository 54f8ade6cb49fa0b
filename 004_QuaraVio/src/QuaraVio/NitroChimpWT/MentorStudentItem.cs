/*
 * Represents one row in the list of available mentors or students. It stores an index into the
 * view model's ListResults and looks the entry up again on every access instead of holding the
 * item. SetItem records the index and returns the current entry. SendRequest accepts that entry's
 * user through its FacebookId and signals the row's FSM when the server call completes.
 */
using System;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Contracts.UI;
using HutongGames.PlayMaker;

namespace QuaraVio.NitroChimpWT
{
    public class MentorStudentItem : MonoBehaviour
    {
        [SerializeField]
        private PlayMakerFSM itemFSM;

        private MentorStudentViewModel viewModel;

        /// <summary>
        /// Resolved lazily and cached. A disposed instance is discarded, so the property returns
        /// null and retries on the next access.
        /// </summary>
        public MentorStudentViewModel ViewModel
        {
            get 
            {
                if (viewModel == null
                    && C2gs.CanResolve<MentorStudentViewModel>())
                {
                    viewModel = C2gs.Resolve<MentorStudentViewModel>();

                    if (viewModel != null
                        && viewModel.IsDisposed)
                    {
                        viewModel = null;
                    }
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Returns null and logs which check failed when there is no view model, no list, or the
        /// index is at or beyond the count. A successful read is logged on every access.
        /// </summary>
        private MentorStudentListItem Item
        {
            get 
            {
                MentorStudentListItem retrievedItem = null;

                if (ViewModel != null
                    && ViewModel.ListResults != null
                    && indexInList < ViewModel.ListResults.Count)
                {
                    retrievedItem = ViewModel.ListResults[indexInList];
                    C2gs.Log(string.Format("Omega: Successfully retrieved item with name [{0}]", retrievedItem.RacerName));
                }
                else
                {
                    string retrievedItemError = string.Empty;
                    if (ViewModel == null)
                    {
                        retrievedItemError = "ViewModel null";
                    }
                    else if (ViewModel.ListResults == null)
                    {
                        retrievedItemError = "ListResults null";
                    }
                    else if (indexInList >= ViewModel.ListResults.Count)
                    {
                        retrievedItemError = "Index surpases list count";
                    }

                    C2gs.LogWarning(string.Format("Omega: Couldn't retrieve item: [{0}]", retrievedItemError));
                }

                return retrievedItem;
            }
        }

        private int indexInList;

        /// <summary>
        /// The returned entry reflects the list at the moment of the call. Later reads of Item see
        /// any change the view model makes to ListResults.
        /// </summary>
        public MentorStudentListItem SetItem(int index)
        {
            indexInList = index;
            return Item;
        }

        public void ShowErrorDialog()
        {
            if (ViewModel != null
                && ViewModel.DialogBox != null)
            {
            }
        }

        [ContextMenu("Send Request")]
        public void SendRequest()
        {
            // Item is read again for the FacebookId after this check, so both reads go through the
            // same lookup.
            if (Item != null)
            {
                ViewModel.AcceptRelatedUser(Item.FacebookId, () => 
                {
                    // The row's FSM is optional; without it the completion is only logged as a
                    // warning.
                    if (itemFSM != null)
                    {
                        itemFSM.SendEvent("OnRequestSent");
                    }
                    else
                    {
                        C2gs.LogWarning("Omega: Request completed but item FSM is not assigned");
                    }
                });
            }
        }
    }
}
