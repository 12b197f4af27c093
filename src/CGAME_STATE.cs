public enum CGAME_STATE {
    HOME,   //Home Screen, first state
    IDLE,   //After click play, waiting for accelerator
    ACCELERATE, //When player release mouse after long press
    STOP,       //When player long press mouse after accelerate
    DYING,      //When touch wall or obstacle
    DIE,        //When die animation complete
    AD          //When play ad video
}
