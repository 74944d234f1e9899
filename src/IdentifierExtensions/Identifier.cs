using System;

public class Identifier : Attribute
{
    public readonly string identifier;
    public Identifier(string identifier)
    {
        this.identifier = identifier;
    }
}

namespace IdentifierExtensions
{
    public class Identifier : Attribute
    {
        public readonly string identifier;
        public Identifier(string identifier)
        {
            this.identifier = identifier;
        }
    }
}
