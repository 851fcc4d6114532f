/*
 * Declares AdColony's ad-targeting enums for education, gender and marital status, each starting
 * with Unknown as 0 so a zero-initialized field reads Unknown, plus the ad orientation choices.
 */
namespace AdColony
{
    public enum AdMetadataEducationLevelType
    {
        Unknown,
        GradeSchool,
        SomeHighSchool,
        HighSchool,
        SomeCollege,
        AssociateDegree,
        BachelorDegree,
        GraduateDegree
    }

    public enum AdMetadataGenderType
    {
        Unknown,
        Male,
        Female
    }

    public enum AdMetadataMaritalStatusType
    {
        Unknown,
        Single,
        Married
    }

    public enum AdOrientationType
    {
        AdColonyOrientationPortrait,
        AdColonyOrientationLandscape,
        AdColonyOrientationAll
    }
}
