/*
 * Tags a report option's object with the ReportingField cause it stands for.
 */
using UnityEngine;

public class ReportingFieldAttribute : MonoBehaviour {

	public ReportingField m_ReportingField;
}
