/*
 * Holds static helpers that format picklist answers and timestamps as text and build the hide/show
 * rules for form lines. ShouldItemBeShown is the entry point for those rules. It passes a line id
 * and that line's current value to the private GetSubGroupShouldHideItems, which covers the
 * chained allergy groups and the father/partner questions, and also to
 * MotherRegistrationDetailsDigHelpers.ShouldItemBeShown for the general rules. It then returns
 * both sets in one list. Each rule is a DigItemsToHideShow naming a section, a line item and a
 * Hide flag. No state is kept between calls, so the result depends only on the arguments.
 */
using BadgerNotes.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using UKMatClient;

namespace BadgerNotes.Helpers
{
    /// <summary>
    /// Has no fields, so calls do not affect one another and may run in any order. Each rule list
    /// is built fresh from the arguments on every call.
    /// </summary>
    public static class DigHelpers
    {
        /// <summary>
        /// Joins the selected answers in list order with a comma and a space, so ["Nuts", "Eggs"]
        /// gives "Nuts, Eggs" and a single answer gives just that answer. Count is read without a
        /// null check, so the caller must pass a list, even an empty one.
        /// </summary>
        public static string FormatPicklistMultiSelectionAnswerStrings(List<string> answerStrings)
        {
            // An empty list shows the default picklist answer instead of an empty string.
            return answerStrings.Count != 0 ? string.Join(", ", answerStrings) : AppResources.PicklistDefaultAnswer;
        }

        /// <summary>
        /// Interpolation turns a null argument into an empty piece rather than throwing. So "Other"
        /// with a null extra value gives "Other - ", and two nulls give " - ".
        /// </summary>
        public static string FormatPicklistTextOptionDisplay(string labelString, string extraFieldValue)
        {
            // E.g. "Other" with "Peanut" gives "Other - Peanut".
            return $"{labelString} - {extraFieldValue}";
        }

        /// <summary>
        /// Adds the sub-group allergy and partner rules to the general registration rules for the
        /// same line.
        /// </summary>
        public static List<DigItemsToHideShow> ShouldItemBeShown(string lineId, string lineCurrentValue, Dictionary<string, string> extraParams = null)
        {
            // The sub-group rules are computed first, and an empty result returns the general
            // rules unchanged with no extra copy. Otherwise the general rules come first and the
            // sub-group rules follow them in one new list. extraParams reaches only the general
            // rules; the sub-group rules use just the line id and value.
            var subgroupHideCheck = GetSubGroupShouldHideItems(lineId, lineCurrentValue);
            // Both rules are returned together, so the same line can appear in both lists.
            return !subgroupHideCheck.Any() ? MotherRegistrationDetailsDigHelpers.ShouldItemBeShown(lineId, lineCurrentValue, extraParams)
                : MotherRegistrationDetailsDigHelpers.ShouldItemBeShown(lineId, lineCurrentValue, extraParams).Concat(subgroupHideCheck).ToList();
        }

        /// <summary>
        /// The pattern gives a four-digit year, two-digit month, day, hour on the 24-hour clock,
        /// minutes and seconds, with a literal T between date and time. Fractions of a second are
        /// dropped, and the DateTime Kind does not change the output.
        /// </summary>
        public static string GetIsoDate(DateTime date)
        {
            // No time zone is written, so the time is taken as given.
            return date.ToString("yyyy-MM-dd'T'HH:mm:ss");
        }

        /// <summary>
        /// Returns an empty list for any line id not listed below.
        /// </summary>
        private static List<DigItemsToHideShow> GetSubGroupShouldHideItems(string lineId, string lineCurrentValue)
        {
            // Stays empty unless a case below replaces it, so an unknown or null line id returns
            // an empty list. ShouldItemBeShown relies on that to skip the concatenation.
            var listDigitemsToHideShow = new List<DigItemsToHideShow>();
            // Case labels are compared exactly and case-sensitively. Each matched case replaces
            // the whole list rather than adding to it, so one call yields rules for one trigger
            // line only.
            switch (lineId)
            {
                // Only an answer of exactly "y" shows the next allergy group; any other value,
                // including empty or "Y", hides it.
                case "lnAnyMoreAllergies1":
                    {
                        // Null, empty, "n" and "Y" all give true here, so the follow-up group
                        // stays hidden until the answer is exactly "y".
                        var hideItems = lineCurrentValue != "y";
                        // Seven rows for group 2. The first five follow hideItems, but
                        // lnMedicationAllergy2 and lnSubstanceAllergy2 always carry Hide = true,
                        // even when the answer is "y". So answering "y" shows five rows and keeps
                        // those two hidden.
                        listDigitemsToHideShow = new List<DigItemsToHideShow>()
                        {
                            new DigItemsToHideShow()
                            {
                                // These rows show or hide the second allergy group.
                                SectionId = "grpAllergies2",
                                LineItemId = "lnTypeOfAllergy2",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies2",
                                LineItemId = "lnAllergySubstanceType2",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies2",
                                LineItemId = "lnTypeOfReaction2",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies2",
                                LineItemId = "lnSeverity2",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies2",
                                LineItemId = "lnAnyMoreAllergies2",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies2",
                                LineItemId = "lnMedicationAllergy2",
                                Hide = true
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies2",
                                LineItemId = "lnSubstanceAllergy2",
                                Hide = true
                            }
                        };
                        break;
                    }
                // Same rule one level on: the answer in group 2 controls group 3.
                case "lnAnyMoreAllergies2":
                    {
                        // Computed the same way as for group 1, so only an exact "y" in
                        // lnAnyMoreAllergies2 reveals group 3.
                        var hideItems = lineCurrentValue != "y";
                        // Seven rows for group 3, all sharing one flag. lnAnyMoreAllergies3 is
                        // among them, so it only shows when group 3 does, and its own answer then
                        // drives the next case.
                        listDigitemsToHideShow = new List<DigItemsToHideShow>()
                        {
                            new DigItemsToHideShow()
                            {
                                // Unlike group 2, the medication and substance rows here follow
                                // the answer.
                                SectionId = "grpAllergies3",
                                LineItemId = "lnTypeOfAllergy3",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies3",
                                LineItemId = "lnAllergySubstanceType3",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies3",
                                LineItemId = "lnTypeOfReaction3",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies3",
                                LineItemId = "lnSeverity3",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies3",
                                LineItemId = "lnAnyMoreAllergies3",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies3",
                                LineItemId = "lnMedicationAllergy3",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies3",
                                LineItemId = "lnSubstanceAllergy3",
                                Hide = hideItems
                            }
                        };
                        break;
                    }
                // The answer in group 3 controls group 4, using the same "y" rule.
                case "lnAnyMoreAllergies3":
                    {
                        // Same exact "y" test: an answer of "n" or an empty value in
                        // lnAnyMoreAllergies3 hides every group 4 row.
                        var hideItems = lineCurrentValue != "y";
                        // Group 4 is the last in the chain. No case handles lnAnyMoreAllergies4,
                        // so its answer produces no sub-group rules and returns an empty list from
                        // this method.
                        listDigitemsToHideShow = new List<DigItemsToHideShow>()
                        {
                            new DigItemsToHideShow()
                            {
                                // All seven group 4 rows, medication and substance included,
                                // follow hideItems, matching group 3 rather than group 2.
                                SectionId = "grpAllergies4",
                                LineItemId = "lnTypeOfAllergy4",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies4",
                                LineItemId = "lnAllergySubstanceType4",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies4",
                                LineItemId = "lnTypeOfReaction4",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies4",
                                LineItemId = "lnSeverity4",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies4",
                                LineItemId = "lnAnyMoreAllergies4",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies4",
                                LineItemId = "lnMedicationAllergy4",
                                Hide = hideItems
                            },
                            new DigItemsToHideShow()
                            {
                                SectionId = "grpAllergies4",
                                LineItemId = "lnSubstanceAllergy4",
                                Hide = hideItems
                            }
                        };
                        break;
                    }
                // With no answer both father and partner items are hidden; otherwise each depends
                // on one exact value.
                case "lnInRelationshipWithBioFather":
                    // Declared without a value; both branches below assign it before the list is
                    // built.
                    bool hideFatherItems;
                    // Assigned in both branches below, like hideFatherItems.
                    bool hidePartnersDetailsGroup;
                    // Worked cases: null or "" hides both sets; "n" hides father rows and shows
                    // partner rows; "y" shows father rows and hides partner rows. Any other text,
                    // such as "N" or a single space, hides nothing. A space is not empty, so it
                    // reaches the else branch and matches neither letter.
                    if (string.IsNullOrEmpty(lineCurrentValue))
                    {
                        hideFatherItems = true;
                        hidePartnersDetailsGroup = true;
                    }
                    else
                    {
                        // "n" hides the father items and "y" hides the partner items; any other
                        // value shows both.
                        hideFatherItems = lineCurrentValue == "n";
                        // The two flags are never both true here, because one value cannot equal
                        // both "n" and "y". So only an empty answer hides both sets at once.
                        hidePartnersDetailsGroup = lineCurrentValue == "y";
                    }
                    // Thirty-four rows in all. Eleven use hideFatherItems: seven father GP lines,
                    // two father gender lines, and the two father group rows. The other
                    // twenty-three use hidePartnersDetailsGroup. They cover eight partner detail
                    // lines, the partner GP group row and its seven lines, and three lines in
                    // grpUnamed. They also cover the partner gender group row with its two lines,
                    // and finally the partner details group row. grpUnamed has no row for the
                    // group itself.
                    listDigitemsToHideShow = new List<DigItemsToHideShow>()
                    {
                        new DigItemsToHideShow()
                        {
                            // Father rows include entries whose line id is the group id itself, so
                            // the group header is hidden too.
                            SectionId = "grpFatherGP",
                            LineItemId = "lnFatherGPName",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGP",
                            LineItemId = "lnFatherGPPracticeName",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGP",
                            LineItemId = "lnFatherGPAddress1",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGP",
                            LineItemId = "lnFatherGPAddress2",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGP",
                            LineItemId = "lnFatherGPAddress3",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGP",
                            LineItemId = "lnFatherGPAddress4",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGP",
                            LineItemId = "lnFatherGPPostcode",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGenderAndSexuality",
                            LineItemId = "lnFatherGender",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGenderAndSexuality",
                            LineItemId = "lnFatherPronouns",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGP",
                            LineItemId = "grpFatherGP",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpFatherGenderAndSexuality",
                            LineItemId = "grpFatherGenderAndSexuality",
                            Hide = hideFatherItems
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersDetails",
                            LineItemId = "lnForenamePartner",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersDetails",
                            LineItemId = "lnSurnamePartner",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersDetails",
                            LineItemId = "lnAddress1Partner",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersDetails",
                            LineItemId = "lnAddress2Partner",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersDetails",
                            LineItemId = "lnAddress3Partner",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersDetails",
                            LineItemId = "lnAddress4Partner",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersDetails",
                            LineItemId = "lnPostcodePartner",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersDetails",
                            LineItemId = "lnContactNumberPartner",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersGP",
                            LineItemId = "grpPartnersGP",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersGP",
                            LineItemId = "lnPartnerGPName",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersGP",
                            LineItemId = "lnPartnerGPPracticeName",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersGP",
                            LineItemId = "lnPartnerGPAddress1",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersGP",
                            LineItemId = "lnPartnerGPAddress2",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersGP",
                            LineItemId = "lnPartnerGPAddress3",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersGP",
                            LineItemId = "lnPartnerGPAddress4",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersGP",
                            LineItemId = "lnPartnerGPPostcode",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpUnamed",
                            LineItemId = "lnPartnersCitizenship",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpUnamed",
                            LineItemId = "lnEmploymentStatusPartner",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpUnamed",
                            LineItemId = "lnPartnersOccupation",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnerGenderAndSexuality",
                            LineItemId = "grpPartnerGenderAndSexuality",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnerGenderAndSexuality",
                            LineItemId = "lnPartnerGender",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnerGenderAndSexuality",
                            LineItemId = "lnPartnerPronouns",
                            Hide = hidePartnersDetailsGroup
                        },
                        new DigItemsToHideShow()
                        {
                            SectionId = "grpPartnersDetails",
                            LineItemId = "grpPartnersDetails",
                            Hide = hidePartnersDetailsGroup
                        }
                    };
                    break;
            }
            // A new list is returned on every call, so the caller may change or keep it without
            // affecting later calls.
            return listDigitemsToHideShow;
        }
    }
}
