/*
 * Holds one pick-list line item with its options in two lists. One holds the values to store, each
 * with a standard and an extra field value, and the other holds the strings to display.
 */
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using System.Collections.Generic;

namespace BadgerNotes.Models.Dig
{
    public class DigPickListDataModel
    {
        public DigPickListDataModel()
        {
        }

        public MaternityDIGPickList DigLineItem { get; set; }
        public List<PickListOptionStoreValues> AnswerStoreStringsList { get; set; }
        public List<string> AnswerDisplayStringsList { get; set; }
    }

    public class PickListOptionStoreValues
    {
        public string StandardValue { get; set; }
        public string ExtraFieldValue { get; set; }
    }
}
