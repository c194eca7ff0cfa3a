using UnityEngine;

// ReadOnlyAttribute
// Enforces read-only fields in the Inspector

public class ReadOnlyAttribute : PropertyAttribute {}
