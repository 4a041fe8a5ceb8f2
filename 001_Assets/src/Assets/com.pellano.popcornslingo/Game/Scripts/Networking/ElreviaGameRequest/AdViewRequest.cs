/*
 * Records an ad view, posting only the sequence number, and gives no operation dictionary.
 */
using System;
using System.Collections.Generic;

public class AdViewRequest : AbstractElreviaGameRequest
{
		#region public
        public AdViewRequest ( Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback ) :
            base( successCallback, failCallback )
        {
            path = "elrevia/game/service/ads/view-ad.json";
            IsDisposableAfterRetry = true;
        }
		
		public override ElreviaRequestType GetRequestType() {
			return ElreviaRequestType.RECORD_AD_VIEW;
		}
		
		/// <summary>
		/// Returns the dictionary untouched, so the levelId and mapId the base overload would add
		/// are not sent.
		/// </summary>
		protected override Dictionary<string, object> GetFormData (Dictionary<string, object> formData)
		{			
            return formData;
		}
        
        public override Dictionary <string, object> GetRequestOperation()
        {
            return null;
        }
		#endregion
}
