/*
 * Declares a parameterless void delegate type used as a click callback.
 */
using UnityEngine;

public delegate void MenuButtonClickCallback();
