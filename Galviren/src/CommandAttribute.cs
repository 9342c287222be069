/*
 * Attribute that carries one string identifier; it can be placed on any target, repeated on the
 * same target, and is not inherited.
 */
using System;

namespace Galviren
{

  [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
  public sealed class CommandAttribute : Attribute
  {
    string ident;

    public CommandAttribute(string ident)
    {
      this.Ident = ident;
    }

    public string Ident
    {
      get { return ident; }
      set { this.ident = value; }
    }
  }
}
