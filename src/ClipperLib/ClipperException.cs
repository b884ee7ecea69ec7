/*
 * Exception subclass that passes its description through as the base exception message.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

namespace ClipperLib
{
    internal class ClipperException : System.Exception
    {
        public ClipperException(string description) : base(description) { }
    }
   
} //end ClipperLib namespace
