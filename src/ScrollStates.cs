/*
 * Names the phases of a scroll, from idle through start and ongoing to done.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Having no access modifier, the enum is internal, with IDLE as 0 and DONE as 3.
/// </summary>
enum ScrollStates{IDLE, START, ONGOING, DONE};
