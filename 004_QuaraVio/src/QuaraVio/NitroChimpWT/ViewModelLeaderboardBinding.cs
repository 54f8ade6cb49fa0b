using UnityEngine;
using System.Collections;

namespace QuaraVio.NitroChimpWT
{
	[AddComponentMenu("NitroChimpWT/UI/ViewModel race result binding selector")]
	/// <summary>
	/// view model title header binding collapsing.
	/// </summary>
	public class ViewModelLeaderboardBinding : ViewModelItemSourceBinding
	{
		
		[SerializeField]
		private GameObject timeItemTemplatePrefab;
		
		[SerializeField]
		private GameObject scoreItemTemplatePrefab;

    	[SerializeField]
		private LeaderboardViewModel viewModel;
	
		/// <summary>
		/// Gets the template.
		/// </summary>
		/// <returns>The template.</returns>
		/// <param name="item">Item.</param>
		protected override GameObject  SelectTemplate(object item)
		{
            GameObject result = null;

            // Tournament results take precedence over the event type and always use the score
            // template.
            if (viewModel != null && viewModel.IsShowingTournamentResults)
                result = scoreItemTemplatePrefab; //On the GP results, always show the score that mattered for the GP
            else if (viewModel != null)
            {
                if (viewModel.IsScoreBasedEvent)
                {
                    result = scoreItemTemplatePrefab;
                }
                else
                {
                    result = timeItemTemplatePrefab;
                }
            }
            return result;
		}

        /// <summary>
        /// Customs position updating.
        /// </summary>
        /// <param name="bindableList">Bindable list.</param>
        protected override void CustomScrollPositionItem (IList bindableList)
        {
            // force into moving to the first place
            if(DisplayList != null)
            {
                //setting to 0.01 "forces" the system to scroll to the first slot. Setting to 1 seems like the more obvious action but it seems to moves 
                //the target to -1; which chances are, doesn't exist
                DisplayList.ScrollListTo(0.01f);
            }
            
            
        }
        
	}

}
