using UnityEngine;

public partial class HUDControlCursor
{
	// World direction under the cursor, kept so the cursor stays on the same heading.
	Vector3 m_strobeAnchorPoint;
}
