// Stand-in for DOTween (DG.Tweening): the game only imports the namespace and calls nothing in it.
namespace DG.Tweening
{
    // C# knows a namespace only by a public type in it; this one marks it and does nothing.
    public static class NamespaceMarker { }
}
