/*
 * An area number with its sequence of ISoulCounter entries.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISoulCircleData
{
    int area {get;}
    IEnumerable<ISoulCounter> Icounters {get;}
}
}
