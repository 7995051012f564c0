/*
 * Declares three ball input modes: flick, drag and touchToThrow.
 */
using UnityEngine;

public enum BallMode {flick, drag, touchToThrow}
