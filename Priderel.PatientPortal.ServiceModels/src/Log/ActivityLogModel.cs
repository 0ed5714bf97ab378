/*
 * Defines the activity log entry and the app, device, network and battery snapshots it can carry.
 * ActivityLogModel has two constructors: a short one that records only the core activity fields
 * and builds a DeviceInfoModel from the platform alone, and a full one that takes every field,
 * including the four snapshot objects, as given. Each snapshot class pairs a parameterless
 * constructor with one that sets all of its properties, and DeviceInfoModel adds a platform-only
 * form that the short log constructor uses.
 */
using static Priderel.PatientPortal.ServiceModels.Helpers.MobileAppHelpers;
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Log
{
	public class ActivityLogModel
	{
		public Guid ActivityLogId { get; set; }
		public string DeviceId { get; set; }
		public string HumanReadableDeviceId { get; set; }
		/// <summary>
		/// Nullable here, unlike the non-null Guid used for AppInstanceId in ExceptionLogModel.
		/// </summary>
		public Guid? AppInstanceId { get; set; }
		public Guid UserId { get; set; }
		public Guid EntityId { get; set; }
		public ActivityType ActivityType { get; set; }
		public string Metadata { get; set; }
		public DateTime OccurredOn { get; set; }
		public AppInfoModel AppModel { get; set; }
		public DeviceInfoModel DeviceModel { get; set; }
		public NetworkInfoModel NetworkModel { get; set; }
		public BatteryInfoModel BatteryModel { get; set; }

		public ActivityLogModel() { }

		/// <summary>
		/// Short form: DeviceId, HumanReadableDeviceId, AppInstanceId and the app, network and
		/// battery snapshots stay null, and only the platform is known about the device.
		/// </summary>
		public ActivityLogModel(
			Guid activityLogId,
			Guid userId,
			Guid entityId,
			ActivityType activityType,
			string metadata,
			DateTime occurredOn,
			Platform platform)
		{
			ActivityLogId = activityLogId;
			UserId = userId;
			EntityId = entityId;
			ActivityType = activityType;
			Metadata = metadata;
			OccurredOn = occurredOn;
			// Manufacturer, model and OS version remain null in this device snapshot.
			DeviceModel = new DeviceInfoModel(platform);
		}

		/// <summary>
		/// Full form: every reference passed in is stored directly, so later changes to those
		/// objects show through this entry.
		/// </summary>
		public ActivityLogModel(
			Guid activityLogId,
			string deviceId,
			string humanReadableDeviceId,
			Guid? appInstanceId,
			Guid userId,
			Guid entityId,
			ActivityType activityType,
			string metadata,
			DateTime occurredOn,
			AppInfoModel appModel,
			DeviceInfoModel deviceModel,
			NetworkInfoModel networkModel,
			BatteryInfoModel batteryModel)
		{
			ActivityLogId = activityLogId;
			DeviceId = deviceId;
			HumanReadableDeviceId = humanReadableDeviceId;
			AppInstanceId = appInstanceId;
			UserId = userId;
			EntityId = entityId;
			ActivityType = activityType;
			Metadata = metadata;
			OccurredOn = occurredOn;
			AppModel = appModel;
			DeviceModel = deviceModel;
			NetworkModel = networkModel;
			BatteryModel = batteryModel;
		}
	}

	public class AppInfoModel
	{
		public string AppBuild { get; set; }
		public string AppVersion { get; set; }

		public PatientPortalApplication Application { get; set; }

		public AppInfoModel() { }

		public AppInfoModel(string appBuild, string appVersion, PatientPortalApplication application)
		{
			AppBuild = appBuild;
			AppVersion = appVersion;
			Application = application;
		}
	}

	public class DeviceInfoModel
	{
		public string Manufacturer { get; set; }
		public string Model { get; set; }
		public string OSVersion { get; set; }

		public Platform Platform { get; set; }

		public DeviceInfoModel() { }

		public DeviceInfoModel(Platform platform)
		{
			Platform = platform;
		}

		public DeviceInfoModel(string manufacturer, string model, string osVersion, Platform platform)
		{
			Manufacturer = manufacturer;
			Model = model;
			OSVersion = osVersion;
			Platform = platform;
		}
	}

	public class NetworkInfoModel
	{
		public string NetworkAccess { get; set; }
		/// <summary>
		/// Stored by reference from the constructor, and null when the parameterless constructor is
		/// used.
		/// </summary>
		public List<string> ConnectionProfiles { get; set; }

		public NetworkInfoModel() { }

		public NetworkInfoModel(
			string networkAccess,
			List<string> connectionProfiles)
		{
			NetworkAccess = networkAccess;
			ConnectionProfiles = connectionProfiles;
		}
	}

	public class BatteryInfoModel
	{
		/// <summary>
		/// The charge level is kept as text, not as a number.
		/// </summary>
		public string ChargeLevel { get; set; }
		public string BatteryState { get; set; }
		public string PowerSource { get; set; }
		public string EnergySaverStatus { get; set; }

		public BatteryInfoModel() { }

		public BatteryInfoModel(
			string chargeLevel,
			string batteryState,
			string powerSource,
			string energySaverStatus)
		{
			ChargeLevel = chargeLevel;
			BatteryState = batteryState;
			PowerSource = powerSource;
			EnergySaverStatus = energySaverStatus;
		}
	}
}
