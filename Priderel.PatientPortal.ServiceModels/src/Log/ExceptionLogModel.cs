/*
 * Records one exception: the user, entity and device it came from, a description, the exception
 * message and stack trace as text, and when it was saved. It also carries the same app, device,
 * network and battery snapshots that activity logs use.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Log
{
	public class ExceptionLogModel
	{
		public Guid ExceptionLogId { get; set; }
		public string DeviceId { get; set; }
		/// <summary>
		/// Not nullable here, whereas ActivityLogModel allows a null app instance, so a missing
		/// value shows up as Guid.Empty.
		/// </summary>
		public Guid AppInstanceId { get; set; }
		public Guid UserId { get; set; }
		public Guid EntityId { get; set; }
		public string HumanReadableDeviceId { get; set; }
		public string Description { get; set; }
		public string ExceptionMessage { get; set; }
		public string ExceptionStackTrace { get; set; }
		public DateTime SavedOn { get; set; }

		public AppInfoModel AppModel { get; set; }
		public DeviceInfoModel DeviceModel { get; set; }
		public NetworkInfoModel NetworkModel { get; set; }
		public BatteryInfoModel BatteryModel { get; set; }

		public ExceptionLogModel() { }

		/// <summary>
		/// Stores every argument as given, including the snapshot objects by reference.
		/// </summary>
		public ExceptionLogModel(Guid exceptionLogId, string deviceId, string humandReadableDeviceId, 
			Guid appInstanceId, Guid userId, Guid entityId, string description, string exceptionMessage, 
			string exceptionStackTrace, DateTime savedOn, AppInfoModel appModel, DeviceInfoModel deviceModel, 
			NetworkInfoModel networkModel, BatteryInfoModel batteryModel)
		{
			ExceptionLogId = exceptionLogId;
			DeviceId = deviceId;
			HumanReadableDeviceId = humandReadableDeviceId;
			AppInstanceId = appInstanceId;
			UserId = userId;
			EntityId = entityId;
			Description = description;
			ExceptionMessage = exceptionMessage;
			ExceptionStackTrace = exceptionStackTrace;
			SavedOn = savedOn;
			AppModel = appModel;
			DeviceModel = deviceModel;
			NetworkModel = networkModel;
			BatteryModel = batteryModel;
		}
	}
}
