/*
 * Bindable copy of a mobile user's Id and display name, taken from an IMobileUser at construction;
 * SetProperty raises change notifications only when a value differs.
 */
using BadgerNotes.Data.Models.Interfaces;
using Prism.Mvvm;

namespace BadgerNotes.Models.Auth
{
    public class MobileUserModel : BindableBase
    {
        private string _id;
        private string _displayName;

        public MobileUserModel(IMobileUser mobileUser)
        {
            Id = mobileUser.Id;
            DisplayName = mobileUser.DisplayName;
        }

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }
    }
}
