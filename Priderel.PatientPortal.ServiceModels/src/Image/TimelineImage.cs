/*
 * Holds a timeline image's bytes, format alias and MIME type, together with the entry number and
 * insertion time it inherits from TimelineImageMetadata. The two full constructors differ only in
 * where the insertion time comes from: one takes it from the caller, the other reads the clock at
 * construction.
 */
using System;
using Priderel.PatientPortal.ServiceModels.Timeline;

namespace Priderel.PatientPortal.ServiceModels.Image
{
	public class TimelineImage : TimelineImageMetadata
	{
		public Guid EntityId { get; set; }			// ID of the image
		public Guid LinkedEntityId { get; set; }	// ID of the linked entity (e.g. diary note ID) - we'll need to check an entity is linked to a file before serving image data to user
		public TimelineType TimelineType { get; set; }
		public string FormatAlias { get; set; }
		public string MimeType { get; set; }
		public byte[] ImageData { get; set; }

		/// <summary>
		/// Leaves every field, including the inherited ones, at its default.
		/// </summary>
		public TimelineImage() {}

		/// <summary>
		/// Stamps InsertedOn with DateTime.Now, which is local time, so it is not comparable
		/// without care to a UTC value passed to the other constructor.
		/// </summary>
		public TimelineImage(Guid entityId, Guid linkedEntityId, TimelineType timelineType, int entryNumberKey, 
			string formatAlias, string mimeType, byte[] imageData) : base(entryNumberKey, DateTime.Now)
		{
			EntityId = entityId;
			LinkedEntityId = linkedEntityId;
			TimelineType = timelineType;
			FormatAlias = formatAlias;
			MimeType = mimeType;
			ImageData = imageData;
		}

		public TimelineImage(Guid entityId, Guid linkedEntityId, TimelineType timelineType, int entryNumberKey, 
			string formatAlias, string mimeType, DateTime insertedOn, byte[] imageData) : base(entryNumberKey, insertedOn)
		{
		    EntityId = entityId;
		    LinkedEntityId = linkedEntityId;
		    TimelineType = timelineType;
		    FormatAlias = formatAlias;
		    MimeType = mimeType;
		    ImageData = imageData;
		}
	}

	/// <summary>
	/// Base type carrying only the entry number and insertion time; its protected parameterless
	/// constructor leaves both at their defaults.
	/// </summary>
	public class TimelineImageMetadata
	{
		public int EntryNumberKey { get; set; }
		public DateTime InsertedOn { get; set; }

		protected TimelineImageMetadata() {
		}

		public TimelineImageMetadata(int entryNumberKey, DateTime insertedOn)
			{
			EntryNumberKey = entryNumberKey;
			InsertedOn = insertedOn;
		}
	}
}
