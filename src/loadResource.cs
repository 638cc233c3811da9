/*
 * Holds fixed string keys, such as Monkey, Ape and Fusion, as constants for other code to
 * reference.
 */
using UnityEngine;

public class loadResource
{
	public const string monkey = "Monkey";
	public const string ape = "Ape";
	public const string apeMan = "ApeMan";
	public const string DR = "Dr";
	public const string smoke = "SplitParticle";
	public const string fusion = "Fusion";
	public const string dot = "Dot";
	public const string endMark = "EndMark";
}
