using UnityEngine;

/**
 * Implements Observable of Observer design pattern.
 *   
 * The Observable interface must be implemented by objects that wish to be observed by others.
 * 
 */
public interface Observable  {

    /**
     *   Attach an observer to this Observable.
     *   
     *   @param Observer observer   Observer that is attaching to this Observable.
     */
    void attach( Observer observer);
    
    /**
     *   Detach an observer from this Observable.
     *   
     *   @param Observer observer   Observer that is detaching from this Observable.
     */
	void detach(Observer observer );
	
	/**
     *   Notify to all observers attached to this Observable that a change had occurred.
     */
	void notify();
}
