/*
 * Public event types for zero to six typed arguments, plus three empty marker attributes that hold
 * no data of their own. Each Run method only forwards its arguments, in order, to the RunProtected
 * method inherited from its matching base class, so all dispatch behavior lives there.
 */
using System;
namespace MBEvents
{
    //using these attributes on event listeners will change listener order and how many listeners can be added.
  public class EventAttributeRunOnlyOneForType : Attribute { }
  public class EventAttributeRunFirst : Attribute { }
  public class EventAttributeRunWhenDisabled : Attribute { }


  public class MBEvent : MBEventBaseNoParameters
  {

        public void Run()
        {
            RunProtected();
        }
    
    }

    public class MBEvent<T> : MBEventBase<T>
    {

        /// <summary>
        /// Param1 may be omitted, in which case default(T) is passed, such as null for a reference
        /// type or 0 for int.
        /// </summary>
        public void Run(T Param1 = default)
        {
            RunProtected(Param1);
        }
  }

    public class MBEvent<T1,T2> : MBEventBase<T1,T2>
    {

        public void Run(T1 Param1, T2 Param2)
        {
            RunProtected(Param1,Param2);
        }
    }

    public class MBEvent<T1, T2,T3> : MBEventBase<T1, T2,T3>
    {

        /// <summary>
        /// Only Param1 is required here; Run(x) passes default values for Param2 and Param3.
        /// </summary>
        public void Run(T1 Param1, T2 Param2 = default, T3 Param3 = default)
        {
            RunProtected(Param1, Param2,Param3);
        }
    }


    public class MBEvent<T1, T2, T3,T4> : MBEventBase<T1, T2, T3,T4>
    {

        /// <summary>
        /// Unlike the one and three argument forms, every parameter must be supplied.
        /// </summary>
        public void Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4)
        {
            RunProtected(Param1, Param2, Param3,Param4);
        }
    }


    public class MBEvent<T1, T2, T3, T4,T5> : MBEventBase<T1, T2, T3, T4,T5>
    {

        public void Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4,T5 Param5)
        {
            RunProtected(Param1, Param2, Param3, Param4,Param5);
        }
    }


    public class MBEvent<T1, T2, T3, T4,T5,T6> : MBEventBase<T1, T2, T3, T4,T5,T6>
    {

        public void Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4,T5 Param5, T6 Param6)
        {
            RunProtected(Param1, Param2, Param3, Param4,Param5,Param6);
        }
    }

}
