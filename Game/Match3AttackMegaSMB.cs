/*
 * Reuses the timed object and trail toggling of ObjectToggleSMB unchanged.
 */
using UnityEngine;

public class Match3AttackMegaSMB : ObjectToggleSMB {}
