/*
 * Checks two sets of static rules without a server. The first is the registration form rule in
 * MotherRegistrationDetailsDigHelpers.ShouldItemBeShown. It takes a line id, that line's answer
 * and optional extra answers, and returns which lines or groups to hide or show. The second is
 * ManageCareRecordsUtilities, which deduplicates entity roles and decides whether a record may be
 * hidden or unhidden.
 */
using Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords;
using Priderel.PatientPortal.ServiceModels.Membership;
using UKMatClient;

namespace BadgerNotes.Tests.ServiceModels;

/// <summary>
/// The decisions 004's helpers make: registration form visibility and care record hiding.
/// </summary>
public class ServiceModelRulesTests
{
    /// <summary>
    /// Single throws if the line is absent or listed twice, so each assertion also checks that the
    /// rule names the line exactly once.
    /// </summary>
    private static bool Hidden(List<DigItemsToHideShow> items, string lineItemId) => items.Single(i => i.LineItemId == lineItemId).Hide;

    [Fact]
    public void RegistrationAnswersShowAndHideTheQuestionsThatDependOnThem()
    {
        // "English" and an empty answer both hide the translator question, while another language
        // shows it.
        Assert.True(Hidden(MotherRegistrationDetailsDigHelpers.ShouldItemBeShown("lnPrimaryLanguage", "English"), "lnTranslatorRequired"));
        Assert.True(Hidden(MotherRegistrationDetailsDigHelpers.ShouldItemBeShown("lnPrimaryLanguage", ""), "lnTranslatorRequired"));
        Assert.False(Hidden(MotherRegistrationDetailsDigHelpers.ShouldItemBeShown("lnPrimaryLanguage", "Polish"), "lnTranslatorRequired"));

        // A part-time answer shows the current occupation line and hides the last occupation line.
        var employed = MotherRegistrationDetailsDigHelpers.ShouldItemBeShown("lnEmploymentStatusMother", "Employed - Part Time");
        Assert.False(Hidden(employed, "lnOccupationMother"));
        Assert.True(Hidden(employed, "lnLastOccupationMother"));

        // An unknown line id gives an empty list, not an exception.
        Assert.Empty(MotherRegistrationDetailsDigHelpers.ShouldItemBeShown("lnNoSuchLine", "y"));

        // Each allergy group's substance type shows the substance line of its own group.
        foreach (var group in new[] { 3, 4 })
            Assert.Equal($"grpAllergies{group}", MotherRegistrationDetailsDigHelpers.ShouldItemBeShown($"lnAllergySubstanceType{group}", "nonMedication")
                .Single(i => i.LineItemId == $"lnSubstanceAllergy{group}").SectionId);
    }

    [Fact]
    public void TheBiologicalFatherAnswerSwitchesBetweenFatherAndPartnerSections()
    {
        // These extra answers drive lines beyond the father and partner switch. "isInScotland"
        // selects the Scotland ethnic group line over the category line, and a retired father
        // hides occupation but shows last occupation.
        var extra = new Dictionary<string, string> { ["isInScotland"] = "True", ["employmentStatusBioFather"] = "Retired" };

        var yes = MotherRegistrationDetailsDigHelpers.ShouldItemBeShown("lnInRelationshipWithBioFather", "y", extra);
        Assert.False(Hidden(yes, "lnFirstnameBioFather"));
        Assert.False(Hidden(yes, "lnEthnicGroupBioFatherScotland"));
        Assert.True(Hidden(yes, "lnEthnicCategoryBioFather"));
        Assert.True(Hidden(yes, "lnOccupationBioFather"));
        Assert.False(Hidden(yes, "lnLastOccupationBioFather"));
        Assert.True(Hidden(yes, "grpPartnersDetails"));

        var no = MotherRegistrationDetailsDigHelpers.ShouldItemBeShown("lnInRelationshipWithBioFather", "n", extra);
        Assert.True(Hidden(no, "lnFirstnameBioFather"));
        Assert.False(Hidden(no, "grpPartnersDetails"));

        // The literal "null" answer hides both the father lines and the partner group.
        var unanswered = MotherRegistrationDetailsDigHelpers.ShouldItemBeShown("lnInRelationshipWithBioFather", "null", extra);
        Assert.True(Hidden(unanswered, "lnFirstnameBioFather"));
        Assert.True(Hidden(unanswered, "grpPartnersDetails"));

        // Without the extra answers the lookup throws KeyNotFoundException, so answering "y"
        // requires both keys.
        Assert.Throws<KeyNotFoundException>(() => MotherRegistrationDetailsDigHelpers.ShouldItemBeShown("lnInRelationshipWithBioFather", "y", new Dictionary<string, string>()));
    }

    [Fact]
    public void ACareRecordMayBeHiddenOnlyWhenClosedAndAnotherStaysVisible()
    {
        Guid open = Guid.NewGuid(), closed = Guid.NewGuid(), hidden = Guid.NewGuid();
        // Only the ordinal, the id, isOpen and isHidden vary. Every other EntityRole argument is a
        // fixed or random value.
        EntityRole Role(int ordinal, Guid id, bool isOpen, bool isHidden) =>
            new(ordinal, id, null, "Record", "", Guid.NewGuid(), Guid.NewGuid(), "Patient", isOpen, isHidden);
        // The open record appears twice, hidden at ordinal 3 and visible at ordinal 1.
        var roles = new EntityRolesList(new List<EntityRole>
        {
            Role(3, open, true, true), Role(1, open, true, false), Role(2, closed, false, false), Role(4, hidden, false, true)
        });

        // Deduplication leaves three distinct ids and keeps ordinal 1 for the open record.
        var deduplicated = ManageCareRecordsUtilities.GetDeduplicatedEntitiesForManageCareRecord(roles);
        Assert.Equal(3, deduplicated.Count);
        Assert.Equal(1, deduplicated.Single(r => r.EntityId == open).Ordinal);

        // The closed record may be hidden, the open one may not, an unknown id is not found, and
        // the hidden record may be shown again.
        Assert.Equal(ManageCareRecordsResult.Success, ManageCareRecordsUtilities.ValidateEntityForManageCareRecordUpdate(roles, closed, true));
        Assert.Equal(ManageCareRecordsResult.EntityNotClosedFailure, ManageCareRecordsUtilities.ValidateEntityForManageCareRecordUpdate(roles, open, true));
        Assert.Equal(ManageCareRecordsResult.EntityNotFoundFailure, ManageCareRecordsUtilities.ValidateEntityForManageCareRecordUpdate(roles, Guid.NewGuid(), false));
        Assert.Equal(ManageCareRecordsResult.Success, ManageCareRecordsUtilities.ValidateEntityForManageCareRecordUpdate(roles, hidden, false));

        // Here the closed record is the only visible one, so hiding it fails with
        // LastRemainingVisibleEntityFailure.
        var onlyOneVisible = new EntityRolesList(new List<EntityRole> { Role(1, closed, false, false), Role(2, hidden, false, true) });
        Assert.Equal(ManageCareRecordsResult.LastRemainingVisibleEntityFailure, ManageCareRecordsUtilities.ValidateEntityForManageCareRecordUpdate(onlyOneVisible, closed, true));
    }
}
