/*
 * Declares a void delegate type whose single argument is a GameObject.
 */
using UnityEngine;

public delegate void ButtonClickCallback(GameObject inButton);
