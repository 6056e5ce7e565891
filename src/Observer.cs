using UnityEngine;

/**
 * Implements Observer of Observer design pattern.
 *   
 * The Observer interface must be implemented by objects that wish to observe
 *   
 * When extending the Observer interface, you need to implement this two methods:
 *    
 *       - update
 *       - setObservable
 * 
 */
public interface Observer {

    /**
     *   This method will be called when any of the observables that this observer is attached (watching)
     *   will be notified 
     *   
     *   @param Object obj 
     */
    void update(object obj = null);

    /**
     *   Sets the Observable   
     *   @param Observable observable  Observable that this observer is watching
     */
    void setObservable(Observable observable);
}
