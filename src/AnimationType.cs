namespace FlappyAvatar
{
    //Indexes of the players' animations, in the order LoadContent fills them.
    enum AnimationType
    {
        Idle1,
        Idle2,
        Idle3,
        Idle4,
        Walk,
        Jump,
        Kick,
        Punch,
        Faint,
        Fly,
        Flap,
        Crash,
    }
}
