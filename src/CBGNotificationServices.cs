/*
 * Declares an empty class that has no fields, methods or behavior.
 */
using UnityEngine;

public class CBGNotificationServices {
}
