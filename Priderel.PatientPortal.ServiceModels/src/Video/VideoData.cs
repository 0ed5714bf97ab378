/*
 * Wraps one video's identifiers, streaming locator and token in an API response, built either as a
 * failure with a reason or as a success carrying all four values.
 */
using Priderel.PatientPortal.ServiceModels.ApiResponses;
using System;

namespace Priderel.PatientPortal.ServiceModels.Video
{
	public class VideoData : BaseApiResponse
	{
		public Guid VideoId { get; set; }
		public Guid BabyDiaryEntityId { get; set; }
		public string StreamingLocator { get; set; }
		public string Token { get; set; }

		protected VideoData() { }

		/// <summary>
		/// The failure form leaves every data property at its default, with empty Guids and null
		/// strings.
		/// </summary>
		public VideoData(bool success, string failureReason) : base(success, failureReason)
		{
		}

		public VideoData(Guid videoId, Guid babyDiaryEntityId, string streamingLocator, string token) : base(true, null)
		{
			VideoId = videoId;
			BabyDiaryEntityId = babyDiaryEntityId;
			StreamingLocator = streamingLocator;
			Token = token;
		}
	}
}
