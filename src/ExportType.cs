/*
 * Seven export variants: free and paid for three stores, plus ApplePay.
 */
using UnityEngine;

public enum ExportType{
	GoogleFree,
	GooglePaid,
	AmazonFree,
	AmazonPaid,
	HuaWeiFree,
	HuaWeiPaid,
	ApplePay
}
