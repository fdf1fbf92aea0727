// Stand-in for the RTNG runtime gizmos package: the game only imports the namespace and calls nothing in it.
namespace RTNG
{
    // C# knows a namespace only by a public type in it; this one marks it and does nothing.
    public static class NamespaceMarker { }
}
