using UnityEngine;
using LitJson;

/// <summary>
/// T_consume
/// </summary>
public class T_consume
{
	/// <summary>
	/// Every field is kept as the server's raw string, so numbers and times must be parsed by the
	/// caller.
	/// </summary>
	public string id;
	public string name;
	public string default_consume_jewel;
	public string consume_jewel;
	public string start_at;
	public string end_at;
	
	/// <summary>
	/// Event list data.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='default_consume_jewel'>
	/// Default_consume_jewel.
	/// </param>
	/// <param name='consume_jewel'>
	/// Consume_jewel.
	/// </param>
	/// <param name='start_at'>
	/// Start_at.
	/// </param>
	/// <param name='end_at'>
	/// End_at.
	/// </param>
	public T_consume(string id, string name,
		string default_consume_jewel, string consume_jewel,
		string start_at, string end_at)
	{
		this.id = id;
		this.name = name;
		this.default_consume_jewel = default_consume_jewel;
		this.consume_jewel = consume_jewel;
		this.start_at = start_at;
		this.end_at = end_at;
	}
}
