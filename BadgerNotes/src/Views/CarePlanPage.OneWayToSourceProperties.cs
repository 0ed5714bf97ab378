/*
 * Exposes the page's baby list and pregnancy id as bindable properties that push values set on the
 * page out to a bound source.
 */
using BadgerNotes.ViewModels;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;
using Microsoft.Maui.Controls;
using Prism.Navigation;
using System;
using System.Collections.Generic;

namespace BadgerNotes.Views;

public partial class CarePlanPage : ContentPage, IDestructible {
	/// <summary>
	/// Reads and writes go through the bindable-property store, so any binding sees each
	/// assignment.
	/// </summary>
	public List<BabyModel> BabyList {
		get => (List<BabyModel>)GetValue(BabyListProperty);
		set => SetValue(BabyListProperty, value);
	}
	public Guid PregnancyEntityId {
		get => (Guid)GetValue(PregnancyEntityIdProperty);
		set => SetValue(PregnancyEntityIdProperty, value);
	}

	/// <summary>
	/// Default mode OneWayToSource means the page writes to the source but never reads it back.
	/// </summary>
	public static readonly BindableProperty BabyListProperty = BindableProperty.Create(nameof(BabyList), typeof(List<BabyModel>), typeof(CarePlanPage), null, BindingMode.OneWayToSource);
	public static readonly BindableProperty PregnancyEntityIdProperty = BindableProperty.Create(nameof(PregnancyEntityId), typeof(Guid), typeof(CarePlanPage), null, BindingMode.OneWayToSource);
}
