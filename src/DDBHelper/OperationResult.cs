/*
 * Delegate type that takes a WWW request object and returns nothing.
 */
using UnityEngine;

namespace DDBHelper
{
	public delegate void OperationResultDelegate(WWW www);
}
