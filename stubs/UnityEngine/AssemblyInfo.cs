// Stand-in for the Unity engine: the host (example/) and its tests drive the machines through its internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Example")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
