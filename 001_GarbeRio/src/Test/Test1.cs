/*
 * Defines two plain data classes whose protected fields are exposed through virtual get/set
 * properties that subclasses can override. Their parameterised constructors set every field except
 * _id.
 */
using UnityEngine;

namespace Test {
public class Renrelio
{

	protected int _id;
	protected string _name;
	protected int _effect;



	public Renrelio() {
    }

    /// <summary>
    /// _id stays 0 until _ID is assigned.
    /// </summary>
    public Renrelio(string name, int effect) {
        this._name = name;
        this._effect = effect;
    }

    public virtual int _ID
    {
        get { return _id; }
        set { this._id = value; }
    }

    public virtual string _Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public virtual int _Effect
    {
        get { return _effect; }
        set { _effect = value; }
    }

}

/// <summary>
/// Follows the same pattern as Renrelio, with description, power and _qwe fields.
/// </summary>
public class Testitaulu
{

	protected int _id;
	protected string _name;
	protected string _desc;
	protected int _power;
	protected int _qwe;



	public Testitaulu() {
    }

    /// <summary>
    /// As in Renrelio, _id is left at 0 here.
    /// </summary>
    public Testitaulu(string name, string desc, int power, int qwe) {
        this._name = name;
        this._desc = desc;
        this._power = power;
        this._qwe = qwe;
    }

    public virtual int _ID
    {
        get { return _id; }
        set { this._id = value; }
    }

    public virtual string _Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public virtual string _Desc
    {
        get { return _desc; }
        set { _desc = value; }
    }

    public virtual int _Power
    {
        get { return _power; }
        set { _power = value; }
    }

    public virtual int _Qwe
    {
        get { return _qwe; }
        set { _qwe = value; }
    }

}
}
