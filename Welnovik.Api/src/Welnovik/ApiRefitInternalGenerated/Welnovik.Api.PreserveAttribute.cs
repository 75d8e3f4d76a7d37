namespace Welnovik.ApiRefitInternalGenerated
{
    /// <summary>
    /// The attribute is matched by its name, so the type and both of its fields need to keep those
    /// names for the linker to keep generated members.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    sealed class PreserveAttribute : global::System.Attribute
    {
        //
        // Summary:
        //     Flags a type and all its members to be preserved by linker.
        public bool AllMembers;
        //
        // Summary:
        //     Flags a method that must be preserved, but each use of it may be removed if
        //     the return type is not used.
        public bool Conditional;
    }
}
