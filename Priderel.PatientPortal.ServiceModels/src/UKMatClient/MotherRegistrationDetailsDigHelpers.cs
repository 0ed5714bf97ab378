/*
 * Decides which registration form lines and whole sections to hide or show after a single answer
 * changes. One static method switches on the changed line id, compares the answer text with fixed
 * answer codes, and builds a new list of DigItemsToHideShow instructions, each naming a section, a
 * target line (or the section itself) and a hide flag. Nothing is stored between calls, so the
 * result depends only on the arguments. Two father rules also read related answers from
 * extraParams, which the caller must fill. Each line id without a rule yields an empty list.
 */
using System;
using System.Collections.Generic;

namespace UKMatClient
{
    /// <summary>
    /// Maps a changed registration form answer to the questions whose visibility depends on it, so
    /// the form can re-evaluate them after each answer.
    /// </summary>
    public static class MotherRegistrationDetailsDigHelpers
    {
        /// <summary>
        /// Returns an empty list for any line id without a rule. Only the biological father cases
        /// read extraParams, and they throw if it is null or lacks the expected key.
        /// </summary>
        public static List<DigItemsToHideShow> ShouldItemBeShown(String lineId, String lineCurrentValue, Dictionary<String, String> extraParams = null)
        {
            // Matching uses ordinal, case sensitive string comparison, so an id in another letter
            // case or with extra spaces falls to the default branch. A null lineId also reaches
            // the default branch and gets an empty list instead of an exception. Every branch
            // builds and returns a new list, so a caller can change the list it gets without
            // affecting later calls.
            switch (lineId)
            {
                case "lnPrimaryLanguage":
                    {
                        // Values of "u", the literal text "null" and empty are treated like
                        // English, so the translator question stays hidden until another language
                        // is chosen.
                        var hideTranslationQuestion = lineCurrentValue == "English" || lineCurrentValue == "u" || lineCurrentValue == "null" || lineCurrentValue == "";// also check for u and null
                        // Example: "French" gives false, so lnTranslatorRequired is shown, while
                        // "English" gives true. A real null value matches none of the four tests,
                        // so it shows the question, unlike the text "null".
                        return new List<DigItemsToHideShow>
                        {
                            new DigItemsToHideShow
                            {
                                SectionId = "grpCommunicationOrMobility",
                                LineItemId = "lnTranslatorRequired",
                                Hide = hideTranslationQuestion
                            }
                        };
                    }
                case "lnMotherBornInUK":
                    {
                        // Any value other than "n", including empty or "null", counts as born in
                        // the UK and hides the country of birth questions.
                        var motherBornInUK = lineCurrentValue != "n";
                        // Always false here, so the terms that combine it with other values reduce
                        // to motherBornInUK, and lnMotherBornInUK is never hidden.
                        var inIreland = false;
                        // Three instructions come back in a fixed order. For "n" both country of
                        // birth lines are shown; for "y", empty or a real null they are hidden.
                        // The question line itself always gets false.
                        return new List<DigItemsToHideShow>
                        {
                            new DigItemsToHideShow
                            {
                                // Both country of birth lines use the same expression, so they are
                                // always shown or hidden together.
                                SectionId = "grpMothersDetails",
                                LineItemId = "lnIfNoCountryOfBirthMother",
                                Hide = motherBornInUK || inIreland
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpMothersDetails",
                                LineItemId = "lnCountryOfBirthMother",
                                Hide = motherBornInUK || inIreland
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpMothersDetails",
                                LineItemId = "lnMotherBornInUK",
                                Hide = inIreland
                            }
                        };
                    }
                case "lnLearningDifficulties":
                    {
                        // An unanswered question ("u", "null" or empty) hides the details question
                        // just as "n" does.
                        var hideQ = lineCurrentValue == "n" || lineCurrentValue == "u" || lineCurrentValue == "null" || lineCurrentValue == "";
                        // Example: "y" gives false and shows the details line. Any text other than
                        // the four listed values, such as "Y" in upper case or a real null, also
                        // shows it.
                        return new List<DigItemsToHideShow>
                        {
                            new DigItemsToHideShow
                            {
                                SectionId = "grpCommunicationOrMobility",
                                LineItemId = "lnLearningDifficultiesAdditionalDetails",
                                Hide = hideQ
                            }
                        };
                    }
                case "lnSpecialNeeds":
                    {
                        // Only the exact value "helpwithreadingrequired" shows the easy read
                        // question, and the comparison is case sensitive.
                        var hideQ = lineCurrentValue != "helpwithreadingrequired";
                        // Example: "helpwithreadingrequired" gives false and shows the line, while
                        // "HelpWithReadingRequired", empty or null give true.
                        return new List<DigItemsToHideShow>
                        {
                            new DigItemsToHideShow
                            {
                                SectionId = "grpCommunicationOrMobility",
                                LineItemId = "lnEasyReadInformationNeeded",
                                Hide = hideQ
                            }
                        };
                    }
                case "lnEmploymentStatusMother":
                    {
                        // The two lists are disjoint, so at most one occupation question is shown.
                        // Any status in neither list, such as an empty value, hides both.
                        var hideQOccupationMother = lineCurrentValue != "Employed" && lineCurrentValue != "Self Employed" && lineCurrentValue != "Employed - Full Time" && lineCurrentValue != "Employed - Part Time";
                        // Unlike the biological father rules, "Housewife" is included here, so it
                        // shows the last occupation question for the mother.
                        var hideQLastOccupationMother = lineCurrentValue != "Unemployed - with benefits" && lineCurrentValue != "Unemployed - no benefits" && lineCurrentValue != "Housewife" && lineCurrentValue != "Medically Unfit" && lineCurrentValue != "Retired" && lineCurrentValue != "Further/higher education" && lineCurrentValue != "Voluntary work";
                        // Example: "Retired" passes every test in the first list, so the current
                        // occupation line hides, and fails the "Retired" test in the second, so
                        // only lnLastOccupationMother shows. "Employed - Full Time" shows only
                        // lnOccupationMother.
                        return new List<DigItemsToHideShow>
                        {
                            new DigItemsToHideShow
                            {
                                SectionId = "grpMothersDetails",
                                LineItemId = "lnOccupationMother",
                                Hide = hideQOccupationMother
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpMothersDetails",
                                LineItemId = "lnLastOccupationMother",
                                Hide = hideQLastOccupationMother
                            }
                        };
                    }
                case "lnCulturalNeeds":
                    {
                        // Only the lower case "y" shows the details line. "n", "Y", empty, "null"
                        // and a real null all hide it.
                        var hideQ = lineCurrentValue != "y";
                        return new List<DigItemsToHideShow>
                        {
                            new DigItemsToHideShow
                            {
                                SectionId = "grpMothersDetails",
                                LineItemId = "lnCulturalNeedsDetails",
                                Hide = hideQ
                            }
                        };
                    }
                // Besides this answer, the rule needs the isInScotland flag and the father's
                // stored employment status, so both keys must be in extraParams before this id is
                // passed.
                case "lnInRelationshipWithBioFather":
                    {
                        // bool.Parse throws unless the value is "True" or "False" in any letter
                        // case. A missing key throws KeyNotFoundException.
                        var isInScotland = bool.Parse(extraParams["isInScotland"]);
                        // This list accepts only "Employed" and "Self Employed", unlike the
                        // mother's list, so "Employed - Full Time" hides the father's occupation
                        // question.
                        var employmentStatusBioFather = extraParams["employmentStatusBioFather"];
                        // Both flags are declared without values and set in each branch of the if
                        // below. The compiler requires this before they are read.
                        bool noSelected;
                        bool yesSelected;
                        // An unanswered "null" sets both flags, which hides every father question
                        // and the partner section together. Any other value, including empty, sets
                        // neither and shows them all.
                        if (lineCurrentValue == "null")
                        {
                            // This branch is the only way both flags become true. Then noSelected
                            // hides the father lines and sections, and yesSelected hides the
                            // partner section.
                            noSelected = true;
                            yesSelected = true;
                        }
                        else
                        {
                            // For "n", noSelected is true and yesSelected false, so every father
                            // line and both father sections hide while grpPartnersDetails shows.
                            noSelected = lineCurrentValue == "n";
                            // For "y", noSelected is false and yesSelected true, so the father
                            // lines show and grpPartnersDetails hides.
                            yesSelected = lineCurrentValue == "y";
                        }
                        // Exactly one ethnicity question is shown when the answer is not no: the
                        // Scotland group question in Scotland, the category question elsewhere.
                        var hideEthnicGroupQ = noSelected || !isInScotland;
                        // Example: "y" with isInScotland "False" gives hideEthnicGroupQ true and
                        // hideEthnicCategoryQ false, so only lnEthnicCategoryBioFather shows. With
                        // "True" the two results swap.
                        var hideEthnicCategoryQ = noSelected || isInScotland;
                        // The status tested here is the one passed in extraParams, not this line's
                        // value. Example: "y" with "Self Employed" gives false and shows the
                        // occupation line; a null status passes both != tests and hides it.
                        var hideOccupationQ = noSelected || (employmentStatusBioFather != "Employed" && employmentStatusBioFather != "Self Employed");
                        // Example: "y" with "Retired" gives true for hideOccupationQ and false
                        // here, so only the last occupation line shows. When noSelected is true,
                        // both occupation lines hide whatever the status.
                        var hideLastOccupationQ = noSelected || (employmentStatusBioFather != "Unemployed - with benefits" && employmentStatusBioFather != "Unemployed - no benefits" && employmentStatusBioFather != "Medically Unfit" && employmentStatusBioFather != "Retired" && employmentStatusBioFather != "Further/higher education" && employmentStatusBioFather != "Voluntary work");
                        // The list holds twenty instructions: seventeen lines in
                        // grpBioFathersDetails, then three whole sections whose LineItemId repeats
                        // the section id.
                        return new List<DigItemsToHideShow>
                        {
                            new DigItemsToHideShow
                            {
                                // The first thirteen lines and the GP and gender sections follow
                                // noSelected alone. Only the ethnicity and occupation lines
                                // combine it with other values.
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnFirstnameBioFather",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnLastNameBioFather",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnDateOfBirthBioFather",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnBioFatherAddress1",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnBioFatherAddress2",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnBioFatherAddress3",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnBioFatherPostcode",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnTypeOfContactNumber",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnTelephoneNumberBioFather",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnFamilyMainCountryBioFather",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnFamilyMainCountryBioFatherOther",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnCitizenshipBioFather",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnEmploymentStatusBioFather",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnEthnicCategoryBioFather",
                                Hide = hideEthnicCategoryQ
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnEthnicGroupBioFatherScotland",
                                Hide = hideEthnicGroupQ
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnOccupationBioFather",
                                Hide = hideOccupationQ
                            },
                            
                            
                            new DigItemsToHideShow
                                {
                                    SectionId = "grpBioFathersDetails",
                                    LineItemId = "lnLastOccupationBioFather",
                                    Hide = hideLastOccupationQ
                                },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpFatherGP",
                                LineItemId = "grpFatherGP",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpFatherGenderAndSexuality",
                                LineItemId = "grpFatherGenderAndSexuality",
                                Hide = noSelected
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpPartnersDetails",
                                LineItemId = "grpPartnersDetails",
                                Hide = yesSelected
                            }
                        };
                    }
                // A change to the father's employment status re-evaluates only his two occupation
                // lines. The relationship answer they also depend on is read from extraParams.
                case "lnEmploymentStatusBioFather":
                    {
                        // Only "y" counts as in a relationship here, so an unanswered value hides
                        // both occupation questions. The relationship rule above treats empty as
                        // not no and shows them.
                        var relationshipWithBioFather = extraParams["inRelationshipWithBioFather"];
                        // The comparison is case sensitive, so "Y" counts as not in a
                        // relationship. A null value stored under the key compares unequal to "y"
                        // and does not throw.
                        var inRelationshipWithBioFather = relationshipWithBioFather == "y";
                        // Example: "Employed" with a relationship answer of "y" gives false and
                        // shows the line. The same status with "n" gives true.
                        var hideQBioOccu = !inRelationshipWithBioFather || (lineCurrentValue != "Employed" && lineCurrentValue != "Self Employed");
                        // These status lists match the ones in the relationship rule. Both rules
                        // therefore agree on which occupation line shows once the relationship
                        // answer is "y".
                        var hideQBioLastOccu = !inRelationshipWithBioFather || (lineCurrentValue != "Unemployed - with benefits" && lineCurrentValue != "Unemployed - no benefits" && lineCurrentValue != "Medically Unfit" && lineCurrentValue != "Retired" && lineCurrentValue != "Further/higher education" && lineCurrentValue != "Voluntary work");
                        // Only the two occupation lines are returned. The ethnicity, name and
                        // contact lines are not part of this result.
                        return new List<DigItemsToHideShow>
                        {
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnOccupationBioFather",
                                Hide = hideQBioOccu
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpBioFathersDetails",
                                LineItemId = "lnLastOccupationBioFather",
                                Hide = hideQBioLastOccu
                            }
                        };
                    }
                case  "lnBioFatherIsNOK":
                {
                    // The next of kin fields are hidden unless the answer is exactly "n".
                    var hideNextOfKin = lineCurrentValue != "n";
                    // All ten next of kin lines share one flag, so they always change together.
                    // Example: "n" shows all ten, while "N" in upper case, "y" or empty hides them
                    // all. The grpNextOfKin section itself is not in the list.
                    return new List<DigItemsToHideShow>
                        {
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnFirstNameNOK",
                                Hide = hideNextOfKin
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnLastNameNOK",
                                Hide = hideNextOfKin
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnAddress1NOK",
                                Hide = hideNextOfKin
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnAddress2NOK",
                                Hide = hideNextOfKin
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnAddress3NOK",
                                Hide = hideNextOfKin
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnPostcodeNOK",
                                Hide = hideNextOfKin
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnTelephoneNumberHomeNOK",
                                Hide = hideNextOfKin
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnTelephoneNumberMobileNOK",
                                Hide = hideNextOfKin
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnTelephoneNumberWorkNOK",
                                Hide = hideNextOfKin
                            },
                            new DigItemsToHideShow
                            {
                                SectionId = "grpNextOfKin",
                                LineItemId = "lnRelationshipNOK",
                                Hide = hideNextOfKin
                            }
                        };
                }
                case "lnAllergies":
                    {
                        // The two allergy detail lines are always hidden when this answer changes.
                        // They are shown again only by the substance type rule.
                        var hideQ1 = lineCurrentValue != "y";
                        // Example: "y" shows the first five lines while the two detail lines stay
                        // hidden. "n" or any other value hides all seven.
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies1",
                            LineItemId = "lnTypeOfAllergy",
                            Hide = hideQ1
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies1",
                            LineItemId = "lnAllergySubstanceType",
                            Hide = hideQ1
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies1",
                            LineItemId = "lnTypeOfReaction",
                            Hide = hideQ1
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies1",
                            LineItemId = "lnSeverity",
                            Hide = hideQ1
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies1",
                            LineItemId = "lnAnyMoreAllergies1",
                            Hide = hideQ1
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies1",
                            LineItemId = "lnMedicationAllergy",
                            Hide = true
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies1",
                            LineItemId = "lnSubstanceAllergy",
                            Hide = true
                        }
                    };
                    }
                case "lnAllergySubstanceType":
                    {
                        // A value of neither "medication" nor "nonMedication" hides both detail
                        // lines, and the two can never be shown together.
                        var hideMedication = lineCurrentValue != "medication";
                        // Example: "medication" gives hideMedication false and hideNonMedication
                        // true, so only lnMedicationAllergy shows. "Medication" with a capital
                        // letter hides both.
                        var hideNonMedication = lineCurrentValue != "nonMedication";

                        // The instructions target lines in grpAllergies1 only. Lines in the later
                        // groups are unaffected by this id.
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies1",
                            LineItemId = "lnMedicationAllergy",
                            Hide = hideMedication
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies1",
                            LineItemId = "lnSubstanceAllergy",
                            Hide = hideNonMedication
                        }
                    };
                    }
                // Each "any more allergies" answer opens the next allergy group, so group n+1
                // appears only after a "y" in group n.
                case "lnAnyMoreAllergies1":
                    {
                        // A "y" shows grpAllergies2. Any other value hides it.
                        var hideQ1 = lineCurrentValue != "y";
                        // The whole section is targeted by giving its id as both SectionId and
                        // LineItemId.
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies2",
                            LineItemId = "grpAllergies2",
                            Hide = hideQ1
                        }
                    };
                    }

                case "lnAnyMoreAllergies2":
                    {
                        // Same rule one step on: a "y" here shows grpAllergies3 and anything else
                        // hides it.
                        var hideQ1 = lineCurrentValue != "y";
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies3",
                            LineItemId = "grpAllergies3",
                            Hide = hideQ1
                        }
                    };
                    }

                case "lnAllergySubstanceType2":
                    {
                        // Groups two to four repeat the first group's substance type rule with
                        // numbered line ids, each inside its own section.
                        var hideMedication = lineCurrentValue != "medication";
                        var hideNonMedication = lineCurrentValue != "nonMedication";
                        // Example: "nonMedication" shows lnSubstanceAllergy2 and hides
                        // lnMedicationAllergy2.
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies2",
                            LineItemId = "lnMedicationAllergy2",
                            Hide = hideMedication
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies2",
                            LineItemId = "lnSubstanceAllergy2",
                            Hide = hideNonMedication
                        }
                    };
                    }

                case "lnAnyMoreAllergies3":
                    {
                        // A "y" shows grpAllergies4, the last numbered group, and anything else
                        // hides it.
                        var hideQ1 = lineCurrentValue != "y";
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies4",
                            LineItemId = "grpAllergies4",
                            Hide = hideQ1
                        }
                    };
                    }

                case "lnAllergySubstanceType3":
                    {
                        // Same two comparisons as the earlier groups, applied to the third group's
                        // lines.
                        var hideMedication = lineCurrentValue != "medication";
                        var hideNonMedication = lineCurrentValue != "nonMedication";
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies3",
                            LineItemId = "lnMedicationAllergy3",
                            Hide = hideMedication
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies3",
                            LineItemId = "lnSubstanceAllergy3",
                            Hide = hideNonMedication
                        }
                    };
                    }

                case "lnAllergySubstanceType4":
                    {
                        // Same two comparisons, applied to the fourth group's lines.
                        var hideMedication = lineCurrentValue != "medication";
                        var hideNonMedication = lineCurrentValue != "nonMedication";
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies4",
                            LineItemId = "lnMedicationAllergy4",
                            Hide = hideMedication
                        },
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies4",
                            LineItemId = "lnSubstanceAllergy4",
                            Hide = hideNonMedication
                        }
                    };
                    }

                // The fourth group has no further group, so a "y" here shows only the label line.
                case "lnAnyMoreAllergies4":
                    {
                        var hideQ1 = lineCurrentValue != "y";
                        // The target here is a single line inside grpAllergies4 rather than
                        // another section.
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpAllergies4",
                            LineItemId = "lnAllergyLabel",
                            Hide = hideQ1
                        }
                    };
                    }

                case "lnAdmissionAELast12Months":
                    {
                        // Only "y" shows the details line. "n", empty, "null" and a real null hide
                        // it.
                        var hideQ1 = lineCurrentValue != "y";
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpMedical",
                            LineItemId = "lnAdmissionAELast12MonthsDetails",
                            Hide = hideQ1
                        }
                    };
                    }

                case "lnExposureToToxicSubstances":
                    {
                        // Same yes-only rule for the toxic substances details line. Example: "y"
                        // gives false and shows it.
                        var hideQ1 = lineCurrentValue != "y";
                        return new List<DigItemsToHideShow>
                    {
                        new DigItemsToHideShow
                        {
                            SectionId = "grpMedical",
                            LineItemId = "lnExposureToToxicSubstancesDetails",
                            Hide = hideQ1
                        }
                    };
                    }
                default:
                    {
                        // A new empty list, not null, lets callers loop over the result without a
                        // null check. This also covers ids such as section names that have no
                        // rule.
                        return new List<DigItemsToHideShow>();
                    }
            }
        }
    }


    /// <summary>
    /// One visibility instruction for a single line item or, where LineItemId equals SectionId, for
    /// a whole section.
    /// </summary>
    public class DigItemsToHideShow
    {
        /// <summary>
        /// Names the group that holds the target. For whole section instructions it equals
        /// LineItemId.
        /// </summary>
        public String SectionId { get; set; }
        /// <summary>
        /// No rule sets this, so it is left null on every item they return.
        /// </summary>
        public String SourceLineItemId { get; set; }
        /// <summary>
        /// Id of the line to change, or of the section itself when it matches SectionId.
        /// </summary>
        public String LineItemId { get; set; }
        /// <summary>
        /// True hides the target and false shows it. Every rule above sets this value explicitly,
        /// so none of them relies on the default of false.
        /// </summary>
        public Boolean Hide { get; set; }
    }


}
