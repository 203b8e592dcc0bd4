/// <summary>
/// Parameterless callback delegates, one for a crossfade and one for its end.
/// </summary>
public delegate void ONCROSSFADE ();
public delegate void ONCROSSFADEEND ();
