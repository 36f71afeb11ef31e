/*
 * Holds a named metric value; the nested form folds its children into a Hashtable of name to
 * value.
 */
using System.Collections;

public struct MetricEventParam
{
	public string name;
	public object value;

	public MetricEventParam(string name, object value)
	{
		this.name = name;
		this.value = value;
	}

	public MetricEventParam(string name, params MetricEventParam[] childrens)
	{
		this.name = name;

		Hashtable hash = new Hashtable(childrens.Length);

		foreach (var v in childrens)
		{
			// A repeated child name keeps the last value.
			hash[v.name] = v.value;
		}

		this.value = hash;
	}
}
