namespace Priderel.PatientPortal.ServiceModels.App
{
    /// <summary>
    ///     The Badgers Notes migration process is extremely simple and should work as follows:
	///     Add a release config value indicating a new datetime when the switch of the app name has taken place.
	///     This date time can then be converted into the user's local timezone on the server in order to show the correct
	///     message in their local timezone.
	///     The mobile app will then use this datetime to show a message informing the user that the app name changes on
	///     this date. The message will contain the "Coming Soon" emojy and have a very laid back tone, simply just wanting
	///     to let the user know in advance. Also keep the styling neutral/ non intrusive.
	///     The new message should just come below the existing privacy message.
	///     Now step it up a notch at the appropriate point in time. This time the message will still show the upcoming date
	///     and time but this time the colouring and styling will be "urgent/ important" and the icon will be replaced to
	///     include a red exclamation mark. This new message, to go out just before the switch will be accompanied by a forced
	///     update alert.
	///     On the UI of the forced update alert should also have a check box asking if they would still like to receive any
	///     new features that we push out to the app, but with the understanding that it may no longer support their current
	///     device.
	///     This will then set the value on “DisableAppDataAvailable” column on "User" table. If this column is set to 1 we
	///     then create LiveUserIssue. BIM and Role team can then use this to optionally help oversee users.
	///     After the switch has taken place, and not before, we will then push out a genuine new mobile app release in both
	///     android and ios stores under the new name.
	///     After the date/time value for switch setting has past (therefore we can assume the switch has now taken place) we
	///     continue to show the message above but this time it now reads the "switch has taken place. Update now” message
	///     along with a new icon and new colour and styling to indicate how urgent it is. The title should also be changed to
	///     show a language suitable for new progression within the app referencing a switch has taken place. “MORE NEW
	///     FEATURES” or something similar.
	///     A Update Your App alert is cast along with this. NB: This solution is largely resource from the Api. If the Api is
	///     not available the message frequency can very simply be increased and still work providing the timing is not too
	///     tight around release/ deployment of new mobile apps.
    /// </summary>
	public class BadgerNotesMigrationControls
	{
        public BadgerNotesMigrationControls() { }

        /// <summary>
        /// The two flags pick which migration message the app shows: the neutral coming-soon notice
        /// or the urgent mandatory-update notice.
        /// </summary>
        public BadgerNotesMigrationControls(bool showBadgerNotesComingSoonMsg,
            bool showBadgerNotesMandatoryUpdateMsg)
        {
            ShowBadgerNotesComingSoonMsg = showBadgerNotesComingSoonMsg;
            ShowBadgerNotesMandatoryUpdateMsg = showBadgerNotesMandatoryUpdateMsg;
        }


		public bool ShowBadgerNotesComingSoonMsg { get; set; }

        /// <summary>
        ///     After the switch has taken place and the force update app alert is cast along with this. NB: This solution is
        ///     largely resource from the Api.
        /// </summary>
		public bool ShowBadgerNotesMandatoryUpdateMsg { get; set; }
	}
}
