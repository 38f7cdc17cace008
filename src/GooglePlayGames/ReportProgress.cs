/*
 * Delegate that reports progress for an id and takes a callback with a bool result.
 */
using System;
using System.Runtime.CompilerServices;

namespace GooglePlayGames
{
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
