/*
 * Serializable enumerations for the CSR namespace: action types, function kinds, parameter
 * direction, script keywords, robot key actions and variable types.
 */
using System;

namespace CSR
{
	/// <summary>
	/// Each member has an explicit integer value, so stored or exchanged numbers keep their meaning
	/// if members are reordered. ACTION_TYPE starts at 1, so 0 matches no named member.
	/// </summary>
	[Serializable]
	public enum ACTION_TYPE
	{
		Super = 1,
		Non_Interrupt = 2,
		Default = 3,
	}

	[Serializable]
	public enum FunctionType
	{
		Fixed = 0,
		System = 1,
		Self_Defined = 2,
	}

	[Serializable]
	public enum InOut
	{
		In = 0,
		Out = 1,
		InOut = 2,
	}

	[Serializable]
	public enum KeyWord
	{
		If = 0,
		Act = 1,
		For = 2,
		While = 3,
		Switch = 4,
		Return = 5,
		Function = 6,
	}

	[Serializable]
	public enum TribotKeyAction
	{
		None = 0,
		FindObject = 1,
		Deposit = 2,
		Deposit2 = 3,
		Teleport1 = 4,
		Teleport2 = 5,
		Teleport3 = 6,
		TurnTo_0Deg = 7,
		TurnTo_45Deg = 8,
		TurnTo_90Deg = 9,
		TurnTo_135Deg = 10,
		TurnTo_180Deg = 11,
		TurnTo_225Deg = 12,
		TurnTo_270Deg = 13,
		TurnTo_315Deg = 14,
		DeliveryA = 15,
		DeliveryB = 16,
		GameEnd = 17,
	}

	[Serializable]
	public enum VariableType
	{
		Void = 0,
		Byte = 1,
		Int16 = 2,
		Bool = 3,
		Float = 4,
		String = 5,
		ByteArray = 6,
		Int16Array = 7,
	}
}
