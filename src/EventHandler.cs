/*
 * Single-argument delegate type whose handlers receive any object as payload.
 */
using UnityEngine;
using System;

public delegate void EventHandler( object obj );
