/*
 * Names two tab values, with Welcome at zero as the default.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AppAdvisory{
public enum VSTab{Welcome, LeaderboardSettings};
}
